/*
 * Node combining left and right child nodes with an OperateurBinaireEnum operator.
 */
namespace ParseurDicoDR
{
    public class NoeudOperationBinaire : Noeud
    {
        public Noeud OperandeGauche { get; set; }
        public Noeud OperandeDroit { get; set; }
        public OperateurBinaireEnum Operateur { get; set; }
    }
}
