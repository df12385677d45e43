/*
 * Identity role extended with a designation, an active flag and an origin name.
 */
using Microsoft.AspNetCore.Identity;

namespace Framework.Security.Base
{
    public class Profil : IdentityRole
    {
        public string Designation { get; set; }
        public bool Actif { get; set; }
        public string NomOrigin { get; set; }
    }
}
