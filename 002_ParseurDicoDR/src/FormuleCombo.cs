/*
 * Carries a single text property, FormuleLigneCombo, with no behaviour.
 */
namespace ParseurDicoDR
{
    public class FormuleCombo
    {
        public string FormuleLigneCombo { get; set; }
    }
}
