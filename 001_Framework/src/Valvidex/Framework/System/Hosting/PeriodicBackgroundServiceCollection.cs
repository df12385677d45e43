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
        /// Enumerates a copy taken under the lock, so an Add or Remove during StopAll or StartAll
        /// does not disturb it.
        /// </summary>
        public IEnumerator<PeriodicBackgroundService> GetEnumerator()
        {
            lock (lockServices)
            {
                return new List<PeriodicBackgroundService>(services).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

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
