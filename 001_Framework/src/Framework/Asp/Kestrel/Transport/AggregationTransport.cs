/*
 * Combines two Kestrel transports into one, so that each bind, stop and unbind call reaches both
 * transports at once.
 */
namespace Framework.Asp.Kestrel.Transport
{
    using Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal;
    using System.Threading.Tasks;

    /// <summary>
    ///     Ecoute à la fois en réseau et en mémoire
    /// </summary>
    internal class AggregationTransport : ITransport
    {
        private readonly ITransport transport1;
        private readonly ITransport transport2;

        public AggregationTransport(ITransport transport1, ITransport transport2)
        {
            this.transport1 = transport1;
            this.transport2 = transport2;
        }

        /// <summary>
        /// Starts both binds together and completes only when both have; if either fails, awaiting
        /// WhenAll rethrows an exception once both tasks have finished.
        /// </summary>
        public async Task BindAsync()
        {
            await Task.WhenAll(transport1.BindAsync(), transport2.BindAsync()).ConfigureAwait(false);
        }

        public async Task StopAsync()
        {
            // Uses the same pattern as BindAsync: both transports stop in parallel.
            await Task.WhenAll(transport1.StopAsync(), transport2.StopAsync()).ConfigureAwait(false);
        }

        public async Task UnbindAsync()
        {
            await Task.WhenAll(transport1.UnbindAsync(), transport2.UnbindAsync()).ConfigureAwait(false);
        }
    }
}
