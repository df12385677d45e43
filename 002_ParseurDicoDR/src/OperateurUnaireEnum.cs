/*
 * Names four unary operators, implicitly numbered from EstCoche as 0 to Moins as 3.
 */
namespace ParseurDicoDR
{
    public enum OperateurUnaireEnum
    {
        EstCoche,
        EstNonCoche,
        Non,
        Moins
    }
}
