using Framework.Security.Base;

namespace Framework.Session
{
    /// <summary>
    /// Utilisateur et contexte applicatif de l'appel courant.
    /// </summary>
    public interface IValvidexSessionAccessor
    {
        Utilisateur UtilisateurCourant { get; set; }

        ContexteApplicatif ContexteCourant { get; set; }
    }
}
