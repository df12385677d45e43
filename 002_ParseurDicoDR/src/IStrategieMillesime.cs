/*
 * Base contract that lets each implementation report through SaitTraiter which millesime it
 * supports.
 */
namespace ParseurDicoDR
{
    public interface IStrategieMillesime
    {
        bool SaitTraiter(int millesime);
    }
}
