/*
 * Timer period in milliseconds and the limit on concurrently running tasks.
 */
namespace Valvidex.Framework.System.Hosting
{
    public class OptionsPeriodicBackgroundService
    {
        public int TimerFrequency { get; set; }

        public int MaxConcurrentTasks { get; set; }
    }
}
