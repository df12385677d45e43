/*
 * Base for visitors tied to one millesime. SaitTraiter accepts only that exact value, so
 * Evaluateur drops the visitor for any other millesime.
 */
namespace ParseurDicoDR
{
    public abstract class VisiteurNoeudBase : IStrategieMillesime
    {
        private readonly int millesimeTraite;

        public VisiteurNoeudBase(int millesime)
        {
            this.millesimeTraite = millesime;
        }

        public bool SaitTraiter(int millesime)
        {
            return this.millesimeTraite == millesime;
        }
    }
}
