using System;


namespace Framework.Commun
{
    /// <summary>
    /// La classe abstraite ModeleBase représente un type mère permettant de gérer les entités de l'application.
    /// </summary>
    public abstract class ModeleBase
    {
        /// <summary>
        /// Cette propriété permet de donner un nouveau UID lors de la récupération du premier qui est sérialisé par défaut.
        /// </summary>
        private Guid? _uid;

        /// <summary>
        /// Cette propriété, par défaut du constructeur, représente l'objet en cours de création.
        /// </summary>
        /// <value>L'objet en cours de création.</value>
        public Guid UID
        {
            // The UID is created lazily on first read and then kept for the life of the instance.
            // There is no setter, so a deserialized object gets a new UID.
            get
            {
                if (!_uid.HasValue)
                {
                    _uid = Guid.NewGuid();
                }
                return _uid.Value;
            }
        }

        public EtatModeleEnum EtatModele { get; set; }
    }
}
