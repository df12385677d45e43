/*
 * Node applying an OperateurUnaireEnum operator to one child node, Operande.
 */
namespace ParseurDicoDR
{
    public class NoeudOperationUnaire : Noeud
    {
        public Noeud Operande { get; set; }
        public OperateurUnaireEnum Operateur { get; set; }
    }
}
