/*
 * Collects the dependencies of an if node whose then branch is an instruction and whose else
 * branch is an expression. It concatenates the references of the condition, the then instruction
 * and the else expression, in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudSiAlorsResultatSinonExpression : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudSiAlorsResultatSinonExpression(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudSiAlorsResultatSinonExpression noeudAsNoeudSiAlorsResultatSinonExpression = noeud as NoeudSiAlorsResultatSinonExpression;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // Single requires exactly one accepting extractor per child and throws
            // InvalidOperationException otherwise. Adding an extractor whose SaitTraiter overlaps
            // an existing one therefore breaks these calls.
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonExpression.Condition)).Extraire(noeudAsNoeudSiAlorsResultatSinonExpression.Condition));
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonExpression.InstructionAlors)).Extraire(noeudAsNoeudSiAlorsResultatSinonExpression.InstructionAlors));
            // For a condition on A, a then instruction on B and an else expression C, all
            // NoeudReferenceSaisie, the result is [A, B, C].
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonExpression.ExpressionSinon)).Extraire(noeudAsNoeudSiAlorsResultatSinonExpression.ExpressionSinon));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudSiAlorsResultatSinonExpression;
        }
    }
}
