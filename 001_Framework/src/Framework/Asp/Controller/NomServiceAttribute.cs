namespace Framework.Asp.Controller
{
    using System;

    /// <summary>
    /// Permet de déclarer le nom du service dans les metadonnées
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class NomServiceAttribute : Attribute
    {
        /// <summary>
        /// Set once by the constructor; null is accepted as it stands.
        /// </summary>
        private string nomService;

        /// <summary>
        /// Instancie un nouveau nom de service
        /// </summary>
        /// <param name="name">Le nom du service</param>
        public NomServiceAttribute(string name)
        {
            // Inherited = false means derived controllers need their own attribute to be
            // registered.
            this.nomService = name;
        }

        /// <summary>
        /// Renvoi le nom du service instancié
        /// </summary>
        /// <returns>Le nom du service</returns>
        public string NomService()
        {
            return this.nomService;
        }
    }
}
