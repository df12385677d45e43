/*
 * Per-millesime provider that reads and stores a RacineCrud for a declaration and reference and is
 * initialised from a generic criterion.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IFournisseurValeursCrud : IStrategieMillesime
    {
        BundleResult<RacineCrud> ObtenirRacineCrud(string declaration, string reference);
        void MemoriserValeur(RacineCrud racineCrud);
        void Initialiser<T>(T critere);
    }
}
