/*
 * Ties a builder to one millesime: SaitTraiter is true only when the given millesime equals the
 * one passed to the constructor.
 */
namespace ParseurDicoDR
{
    public class NoeudBuilderMillesimeBase : IStrategieMillesime
    {
        protected int MillesimeTraite { get; set; }

        public NoeudBuilderMillesimeBase(int millesime)
        {
            MillesimeTraite = millesime;
        }

        public bool SaitTraiter(int millesime)
        {
            return MillesimeTraite == millesime;
        }
    }
}
