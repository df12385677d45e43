using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using Framework.Commun;
using System.Linq;
namespace Valvidex.Framework.System.Hosting
{
    /// <summary>
    /// Décrit un service (BackgroundService) qui va d'éxecuter un déclencheur (TimerTasks) toutes les N secondes
    /// Attentions la surcharge de la méthode suivante doit toujours être appelé : (ExecuteAsync)
    /// </summary>
    public abstract class PeriodicBackgroundService<TPeriodicTaskFactory> : PeriodicBackgroundService
        where TPeriodicTaskFactory : class, IPeriodicTaskFactory
    {
        private readonly TPeriodicTaskFactory taskFactory;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="options">Les options du service.</param>
        /// <param name="taskFactory">La factory des tâches.</param>
        /// <param name="logger">Le logger.</param>
        protected PeriodicBackgroundService(
            OptionsPeriodicBackgroundService options,
            TPeriodicTaskFactory taskFactory,
            ILogger logger) : base(options, logger)
        {
            // taskFactory is required.
            this.taskFactory = taskFactory ?? throw new ArgumentNullException(nameof(taskFactory));
        }

        /// <summary>
        /// Méthode surchargé à coder pour exécuter le calcul du service de fond.
        /// </summary>
        /// <param name="state">L'état transmis par le timer.</param>
        protected override void OnTimerProc(object state)
        {
            /*Permet d'ajouter une nouvelle task dans la mise à jour en cours*/
            TryAddTask((serviceScope, cancellatioToken) =>
            {
                return taskFactory.CreateTask(serviceScope, Logger, cancellatioToken);
            });
        }
    }

    /// <summary>
    /// Décrit un service (BackgroundService) qui va d'éxecuter un déclencheur (TimerTasks) toutes les N secondes
    /// Attentions la surcharge de la méthode suivante doit toujours être appelé : (ExecuteAsync)
    /// </summary>
    public abstract class PeriodicBackgroundService : BackgroundService
    {
        private CancellationToken stoppingToken;

        /// <summary>
        /// Starts as true, so TryAddTask does nothing until ExecuteAsync runs.
        /// </summary>
        private bool isStopped = true;

        private readonly OptionsPeriodicBackgroundService options;

        private readonly ILogger logger;

        private IServiceCollection serviceCollection;

        private readonly Dictionary<Task, DataTask> activeTasks = new Dictionary<Task, DataTask>();

        private readonly object lockDicoActiveTasks = new object();

        /// <summary>
        /// Built lazily on first access, so ConfigureServices runs then and not during
        /// construction.
        /// </summary>
        protected IServiceCollection ServicesCollection
        {
            get
            {
                if (serviceCollection == null)
                {
                    serviceCollection = new ServiceCollection();
                    ConfigureServices(serviceCollection);
                }

                return serviceCollection;
            }
        }

        internal Timer TasksTimer { get; private set; }

        /// <summary>
        /// Propriété: Permet d'obtenir le logger.
        /// </summary>
        protected ILogger Logger => logger;

        /// <summary>
        /// Permet de configurer tous les services utilisés par les tâches de notre background service.
        /// </summary>
        /// <param name="services">La collection de services qui permet d'enregistrer nos services</param>
        public abstract void ConfigureServices(IServiceCollection services);

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="options">Les options du service.</param>
        /// <param name="logger">Le logger.</param>
        protected PeriodicBackgroundService(
            OptionsPeriodicBackgroundService options,
            ILogger logger)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
            this.logger = logger;

            // Registration happens in the constructor, so even an instance that never starts is
            // listed until Dispose.
            PeriodicBackgroundServiceCollection.Instance.Add(this);
        }

        /// <summary>
        /// Méthode surchargé à coder pour exécuter le calcul du service de fond.
        /// </summary>
        /// <param name="state">L'état transmis par le timer.</param>
        protected abstract void OnTimerProc(object state);

        /// <summary>
        /// Si l'on a la possibilité de créer une nouvelle tache (En fonction de la limite : MaxConcurrentTasks)
        /// On va la créer et la démarrer.
        /// S'il y a déjà le nombre maximum de tâches exécutées, aucune tâche n'est ajoutée.
        /// </summary>
        protected void TryAddTask(Func<IServiceScope, CancellationToken, Task> createTask)
        {
            // The check of the count and the add happen under the same lock, so concurrent ticks
            // cannot go over MaxConcurrentTasks.
            lock (lockDicoActiveTasks)
            {
                if (!isStopped && activeTasks.Count < options.MaxConcurrentTasks)
                {
                    try
                    {
                        // Each task gets a new root provider from the collection, so its
                        // singletons are not shared with other tasks. Only the scope is kept and
                        // disposed.
                        var serviceScope = ServicesCollection.BuildServiceProvider().CreateScope();

                        // The created task must not be started yet, because Start is called below.
                        // If it is already started, Start throws, the error is logged and it stays
                        // unregistered.
                        var periodicTask = createTask(serviceScope, stoppingToken);

                        // The continuation is attached before the task is added and started. It
                        // can only reach OnTaskCompleted after the add, because it needs the lock
                        // held here.
                        var cleanupTask = periodicTask.ContinueWith(task =>
                        {
                            OnTaskCompleted(task);
                        }, TaskScheduler.Default);

                        var dataTask = new DataTask
                        {
                            ServiceScope = serviceScope,
                            PeriodicTask = periodicTask,
                            CleanupTask = cleanupTask
                        };

                        activeTasks.Add(periodicTask, dataTask);

                        // The task is started after it is registered, so its completion always
                        // finds its entry.
                        periodicTask.Start();

                        return;
                    }
                    catch (Exception exc)
                    {
                        // A failure is logged and this tick is skipped. The timer keeps running.
                        logger.LogError(exc, "Erreur durant la création d'une nouvelle tâche de fond");
                    }
                }
            }
        }

        /// <summary>
        /// Méthode appelés d'un fin d'execution d'une tâche.
        /// </summary>
        /// <param name="task">La tâche.</param>
        protected virtual void OnTaskCompleted(Task task)
        {
            if (task.IsFaulted)
            {
                logger.LogError(task.Exception, "Erreur durant l'exécution d'une tâche de fond");
            }

            lock (lockDicoActiveTasks)
            {
                // A missing entry means the task was never registered, so the continuation throws
                // instead of passing silently.
                if (!activeTasks.TryGetValue(task, out var dataTask))
                {
                    throw new Exception("On tente de retirer une tâche du dictionnaire des tâches d'import alors qu'elle n'existe pas");
                }

                activeTasks.Remove(task);
                dataTask.Dispose();
            }
        }

        /// <summary>
        /// Only Start resumes after Stop. It assumes ExecuteAsync has already created the timer.
        /// </summary>
        internal void Start()
        {
            if (isStopped)
            {
                isStopped = false;
                TasksTimer.Change(options.TimerFrequency, options.TimerFrequency);
            }
        }

        /// <summary>
        /// On bloque le timer, on attend que toutes les jobs qui tournent en cours
        ///  se termine soit par un success, une erreur ou alors le cancel
        /// afin d'éviter de faire un ForceCTRL+C 
        /// </summary>
        /// <param name="timeout"></param>
        internal void Stop(int timeout)
        {
            if (!isStopped)
            {
                Task[] allActivesTasks = null;
                TasksTimer.Change(-1, -1);

                lock (lockDicoActiveTasks)
                {
                    isStopped = true;

                    // Both the cleanup and the main tasks are awaited, so scopes are disposed
                    // before the method returns.
                    allActivesTasks = activeTasks.Values.Select(i => i.CleanupTask).Union(activeTasks.Values.Select(i => i.PeriodicTask)).ToArray();
                }

                // timeout is in milliseconds, and -1 waits forever. A faulted task makes WaitAll
                // throw an AggregateException.
                if (allActivesTasks != null && !Task.WaitAll(allActivesTasks, timeout))
                {
                    throw new ValvidexException($"Imposible de terminer l'ensemble des tâches, le timeout est dépassé : {timeout}");
                }
            }
        }

        /// <summary>
        /// Returns at once. The work runs on timer callbacks and not inside the returned task.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            /*On affecte au DataTask le cancellation Token*/
            this.stoppingToken = stoppingToken;

            isStopped = false;
            // Created without a schedule, then armed by Change. This keeps the callback from
            // running before the field is assigned.
            TasksTimer = new Timer(OnTimerProc);
            TasksTimer.Change(options.TimerFrequency, options.TimerFrequency);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Disposing the timer does not wait for running tasks.
        /// </summary>
        public override void Dispose()
        {
            TasksTimer?.Dispose();

            PeriodicBackgroundServiceCollection.Instance.Remove(this);

            base.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Représente un élèment d'une tâche
        /// </summary>
        private class DataTask : IDisposable
        {
            /// <summary>
            /// Task periodique
            /// </summary>
            public Task PeriodicTask { get; set; }

            /// <summary>
            /// Task de nettoyage effectué en fin de Task principale
            /// </summary>
            public Task CleanupTask { get; set; }

            /// <summary>
            /// Scope des services utilisés par la tâche
            /// </summary>
            public IServiceScope ServiceScope { get; set; }

            private bool disposedValue = false;

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        // Only the service scope is owned. The tasks are not disposed.
                        ServiceScope.Dispose();
                    }

                    disposedValue = true;
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
