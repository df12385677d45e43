using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Valvidex.Framework.System.Hosting
{
    /// <summary>
    /// Crée le travail d'un tick d'un PeriodicBackgroundService, dans la portée de services qui lui est
    /// propre. La tâche rendue ne doit pas être démarrée : le service la démarre une fois enregistrée.
    /// </summary>
    public interface IPeriodicTaskFactory
    {
        global::System.Threading.Tasks.Task CreateTask(IServiceScope serviceScope, ILogger logger, global::System.Threading.CancellationToken cancellationToken);
    }
}
