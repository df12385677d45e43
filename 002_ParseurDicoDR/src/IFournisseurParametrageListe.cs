/*
 * Looks up a single ParametrageListe by list name, with the provider chosen per millesime.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IFournisseurParametrageListe : IStrategieMillesime
    {
        ParametrageListe ObtenirParametrageListe(string nomListe);
    }
}
