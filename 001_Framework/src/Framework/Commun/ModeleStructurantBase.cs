/*
 * Adds a business state of type EtatEntiteStructuranteEnum to ModeleBase entities.
 */
namespace Framework.Commun
{
    public class ModeleStructurantBase : ModeleBase
    {
        public EtatEntiteStructuranteEnum EtatMetier { get; set; }
    }
}
