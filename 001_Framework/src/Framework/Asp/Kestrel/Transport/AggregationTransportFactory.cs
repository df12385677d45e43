/*
 * Kestrel transport factory that asks two other factories for a transport on the same endpoint and
 * dispatcher, then wraps the pair in an AggregationTransport.
 */
namespace Framework.Asp.Kestrel.Transport
{
    using Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal;

    /// <summary>
    ///     Fabrique agregateur de transport
    /// </summary>
    internal class AggregationTransportFactory<T1, T2> : ITransportFactory
        where T1 : ITransportFactory
        where T2 : ITransportFactory
    {
        private readonly T1 fabrique1;
        private readonly T2 fabrique2;

        public AggregationTransportFactory(T1 fabrique1, T2 fabrique2)
        {
            // Null factories are rejected here, so Create never runs into a missing one.
            this.fabrique1 = fabrique1 ?? throw new System.ArgumentNullException(nameof(fabrique1));
            this.fabrique2 = fabrique2 ?? throw new System.ArgumentNullException(nameof(fabrique2));
        }

        public ITransport Create(IEndPointInformation endPointInformation, IConnectionDispatcher connectionDispatcher)
        {
            // The transport from fabrique1 becomes transport1, and each call to Create builds two
            // new transports.
            return new AggregationTransport(fabrique1.Create(endPointInformation, connectionDispatcher), fabrique2.Create(endPointInformation, connectionDispatcher));
        }
    }
}
