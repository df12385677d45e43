using System;


namespace Framework.Commun.Web.Communication.Outil
{
    /// <summary>
    /// Réponse d'un appel HTTP
    /// </summary>
    /// <typeparam name="T">Type de résultat de la réponse</typeparam>
    [Obsolete("Classe obsolete, veuillez utiliser BundleResult en veillant à renommer la propriété Resultat en Result")]
    public class ValvidexHttpReponse<T>
    {
        /// <summary>
        /// Code HTTP de la réponse. 
        /// </summary>
        /// <value>Int = Réponse en code num HTTP</value>
        public int HttpStatus { get; set; }

        /// <summary>
        /// Résultat de la réponse;
        /// </summary>
        /// <value>T = Réponse dans le type de réponse attendue</value>
        public T Resultat { get; set; }
    }
}
