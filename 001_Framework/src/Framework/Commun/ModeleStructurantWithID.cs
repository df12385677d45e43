/*
 * Adds the same business state to WithID entities, which also carry a long Id.
 */
namespace Framework.Commun
{
    public class ModeleStructurantWithID : WithID
    {
        public EtatEntiteStructuranteEnum EtatMetier { get; set; }
    }
}
