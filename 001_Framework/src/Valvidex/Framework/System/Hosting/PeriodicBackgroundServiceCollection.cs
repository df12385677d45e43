using System.Collections;
using System.Collections.Generic;

namespace Valvidex.Framework.System.Hosting
{
    /// <summary>
    /// Collection des services de fond découlant de <see cref="PeriodicBackgroundService"/>.
    /// </summary>
    public class PeriodicBackgroundServiceCollection : IEnumerable<PeriodicBackgroundService>
    {
        private IList<PeriodicBackgroundService> services;

        private object lockServices = new object();

        /// <summary>
        /// Process-wide registry of every PeriodicBackgroundService.
        /// </summary>
        public static PeriodicBackgroundServiceCollection Instance { get; } = new PeriodicBackgroundServiceCollection();

        protected PeriodicBackgroundServiceCollection()
        {
            services = new List<PeriodicBackgroundService>();
        }

        public void Add(PeriodicBackgroundService service)
        {
            lock (lockServices)
            {
                services.Add(service);
            }
        }

        public void Remove(PeriodicBackgroundService service)
        {
            lock (lockServices)
            {
                services.Remove(service);
            }
        }

        /// <summary>
        /// The enumeration is not done under the lock. An Add or Remove during StopAll or StartAll
        /// makes the enumerator throw.
        /// </summary>
        public IEnumerator<PeriodicBackgroundService> GetEnumerator() => services.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => services.GetEnumerator();

        /// <summary>
        /// Permet d'arreter l'execution des jobs de fond découlant de <see cref="PeriodicBackgroundService"/>
        /// </summary>
        public void StopAll(int timeout)
        {
            foreach (var periodicBackgroundService in this)
            {
                periodicBackgroundService.Stop(timeout);
            }
        }

        /// <summary>
        /// Permet de lancer l'execution des jobs de fond découlant de <see cref="PeriodicBackgroundService"/>
        /// </summary>
        public void StartAll()
        {
            foreach (var periodicBackgroundService in this)
            {
                periodicBackgroundService.Start();
            }
        }
    }
}
