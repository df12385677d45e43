/*
 * Identity user extended with a name, a role string and the tenant's identifier, both as text and
 * as a Guid.
 */
using System;
using Microsoft.AspNetCore.Identity;

namespace Framework.Security.Base
{
    public class Utilisateur : IdentityUser
    {
        public string Name { get; set; }
        public string Role { get; set; }
        public string IdTenant { get; set; }
        public Guid GuidTenant { get; set; }
        
    }

}
