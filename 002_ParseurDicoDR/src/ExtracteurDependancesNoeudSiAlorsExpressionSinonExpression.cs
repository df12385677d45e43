/*
 * Collects the dependencies of an if-then-else expression node. It extracts, in order, from the
 * condition, the then expression and the else expression, and concatenates the three lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudSiAlorsExpressionSinonExpression : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudSiAlorsExpressionSinonExpression(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            // The direct cast cannot fail here because SaitTraiter has just confirmed the type.
            NoeudSiAlorsExpressionSinonExpression noeudAsNoeudSiAlorsResultatSinonExpression = (NoeudSiAlorsExpressionSinonExpression)noeud;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // First takes the earliest matching extractor and throws only if none matches, whereas
            // Single in sibling extractors also rejects several matches. The result order is
            // condition, then, else: if A then B else C, over NoeudReferenceSaisie nodes, gives
            // [A, B, C].
            listeReferences.AddRange(ListeExtracteurs.First(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonExpression.Condition)).Extraire(noeudAsNoeudSiAlorsResultatSinonExpression.Condition));
            listeReferences.AddRange(ListeExtracteurs.First(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonExpression.ExpressionAlors)).Extraire(noeudAsNoeudSiAlorsResultatSinonExpression.ExpressionAlors));
            listeReferences.AddRange(ListeExtracteurs.First(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonExpression.ExpressionSinon)).Extraire(noeudAsNoeudSiAlorsResultatSinonExpression.ExpressionSinon));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudSiAlorsExpressionSinonExpression;
        }
    }
}
