/*
 * Specializes the generic ambient context accessor for Utilisateur without adding members.
 */
using Valvidex.Framework.System.Threading;
using Framework.Security.Base;

namespace Framework.Security
{
    public class DefaultUtilisateurAccessor : DefaultGenericAmbiantContextAccessor<Utilisateur>, IGenericAmbientContextAccessor<Utilisateur>
    {
    }
}
