namespace Framework.Asp.Controller
{
    using Framework.Commun;
    using Framework.Security.Base;
    using Framework.Session;
    using Framework.WebApi.Session;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Security.Claims;

    /// <summary>
    /// Controller Valvidex avec gestions des méthodes communes Valvidex
    /// </summary>
    [EnableCors("AllowSpecificOrigin")]
    [Authorize]
    [ServiceFilter(typeof(UnitOfWorkFilter))]
    public class ValvidexController : Controller
    {
        /// <summary>
        /// Obtient ou sélectionne l'utilisateur de la session actuelle
        /// </summary>
        public Utilisateur UtilisateurSession { get; set; }

        /// <summary>
        /// Obtient ou sélectionne le contexte applicatif de la session actuelle
        /// </summary>
        public ContexteApplicatif ContexteApplicationSession { get; set; }

        /// <summary>
        /// Kept for older callers; it re-reads the context from HttpContext on each call instead of
        /// using the property.
        /// </summary>
        [Obsolete("Exploiter la propriété ContexteApplicationSession")]
        protected ContexteApplicatif ObtenirValvidexContexte() => HttpContexteApplicatifHelper.ObtenirContexteApplicatif(HttpContext);

        /// <summary>
        /// Permet de savoir si le service est en ligne.
        /// </summary>
        [HttpGet]
        [Route("IsAlive")]
        public virtual HttpResponseMessage IsAlive()
        {
            // Every derived controller exposes IsAlive, and because of the class-level Authorize,
            // callers must still be authenticated.
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }
}
