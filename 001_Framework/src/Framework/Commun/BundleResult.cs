using System.Collections.Generic;
using System.Net;


namespace Framework.Commun
{
    /// <summary>
    /// Classe générique pour le lancement de méthode; permet de faire remonter des warnings en complément d'un résultat.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BundleResult<T>
    {
        private Dictionary<string, object> _piecesJointes;

        private List<Erreur> _erreurs = new List<Erreur>();

        /// <summary>
        /// A new result starts as OK with no errors, so IsOk is true until something is added.
        /// </summary>
        public BundleResult()
        {
            _piecesJointes = new Dictionary<string, object>();
            Result = default(T);
            HttpStatus = HttpStatusCode.OK;
        }

        /// <summary>
        /// Liste des avertissement
        /// </summary>
        public List<Erreur> Erreurs
        {
            get
            {
                return _erreurs;
            }
        }

        public ValvidexException BundleResultException { get; set; }

        public string CorrelationId { get; set; }


        /// <summary>
        /// Statut du résultat, le plus grave est ramené.
        /// </summary>
        public NiveauErreurEnum Status
        {
            // The most severe level wins. The loop stops once it reaches Erreur, so it only holds
            // if Erreur is the top level of the enum. Example: [Avertissement, Erreur,
            // Avertissement] gives Erreur after two items.
            get
            {
                NiveauErreurEnum niveauErreur = NiveauErreurEnum.Ok;

                for (int i = 0; i < _erreurs.Count && niveauErreur < NiveauErreurEnum.Erreur; i++)
                {
                    if (_erreurs[i].Gravite > niveauErreur)
                    {
                        niveauErreur = _erreurs[i].Gravite;
                    }
                }

                return niveauErreur;
            }
        }

        /// <summary>
        /// Status de la requête HTTP d'une méthode
        /// </summary>
        public HttpStatusCode HttpStatus { get; set; }

        /// <summary>
        /// Indique si le traitement s'est bien déroulé sans erreur et sans Exception HTTP
        /// </summary>
        public bool IsOk
        {
            // Both conditions must hold; a warning alone makes IsOk false.
            get
            {
                return HttpStatus == HttpStatusCode.OK && Status == NiveauErreurEnum.Ok;
            }
        }

        /// <summary>
        /// Résultat de la méthode, peut être null si il y a une erreur
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// Méthode pour ajouter un avertissement (mais pas d'exception)
        /// </summary>
        /// <param name="message"></param>
        public void AjouterAvertissement(string message)
        {
            _erreurs.Add(new Erreur() { Gravite = NiveauErreurEnum.Avertissement, Message = message });
        }

        /// <summary>
        /// Méthode pour ajouter une erreur (mais pas d'exception)
        /// </summary>
        /// <param name="message"></param>
        public void AjouterErreur(string message)
        {
            _erreurs.Add(new Erreur() { Gravite = NiveauErreurEnum.Erreur, Message = message });
        }

        public void AjouterPieceJointe(string cle, object pieceJointe)
        {
            // TryAdd keeps the first value, so a second attachment under the same key is dropped
            // silently.
            _piecesJointes.TryAdd(cle, pieceJointe);
        }

        /// <summary>
        /// Returns null both when the key is missing and when the stored object is not of type TPj.
        /// </summary>
        public TPj ObtenirPieceJointe<TPj>(string cle) where TPj : class
        {
            object pieceJointe = null;
            if(_piecesJointes.TryGetValue(cle, out pieceJointe))
            {
                return pieceJointe as TPj;
            }

            return null;
        }
    }
}
