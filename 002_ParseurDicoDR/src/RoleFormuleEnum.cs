/*
 * Names five roles, implicitly numbered from Calcul as 0 to Combo as 4.
 */
namespace ParseurDicoDR
{
    public enum RoleFormuleEnum
    {
        Calcul,
        Obligatoire,
        Active,
        Visible,
        Combo
    }
}
