/*
 * Names twelve binary operators in three groups (arithmetic, comparison, logical), implicitly
 * numbered from Addition as 0 to OuLogique as 11.
 */
namespace ParseurDicoDR
{
    public enum OperateurBinaireEnum
    {
        Addition,
        Soustraction,
        Multiplication,
        Division,

        Different,
        InferieurOuEgal,
        Inferieur,
        SuperieurOuEgal,
        Superieur,
        Egal,

        EtLogique,
        OuLogique
    }
}
