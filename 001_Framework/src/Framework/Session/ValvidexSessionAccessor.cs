using Valvidex.Framework.System.Threading;
using Framework.Security.Base;

namespace Framework.Session
{
    /// <summary>
    /// Classe permettant d'accéder aux infos de session 
    /// </summary>
    public class ValvidexSessionAccessor : IValvidexSessionAccessor
    {
        readonly IGenericAmbientContextAccessor<Utilisateur> utilisateurAccessor;
        readonly IGenericAmbientContextAccessor<ContexteApplicatif> contexteApplicatifAccessor;

        /// <summary>
        /// Both accessors are stored as given; no null check is made here.
        /// </summary>
        public ValvidexSessionAccessor(IGenericAmbientContextAccessor<Utilisateur> utilisateurAccessor, IGenericAmbientContextAccessor<ContexteApplicatif> contexteApplicatifAccessor)
        {
            this.utilisateurAccessor = utilisateurAccessor;
            this.contexteApplicatifAccessor = contexteApplicatifAccessor;
        }

        /// <summary>
        /// Utilisateur contenu dans le contexte de l'appel courant
        /// </summary>
        public Utilisateur UtilisateurCourant { get => utilisateurAccessor.ContextValue; set => utilisateurAccessor.ContextValue = value; }

        /// <summary>
        /// ContexteApplicatif contenu dans le contexte de l'appel courant
        /// </summary>
        public ContexteApplicatif ContexteCourant { get => contexteApplicatifAccessor.ContextValue; set => contexteApplicatifAccessor.ContextValue = value; }
    }
}
