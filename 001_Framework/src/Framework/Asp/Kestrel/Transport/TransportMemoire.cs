/*
 * Kestrel transport that opens no socket: binding, stopping and unbinding do nothing. Each
 * connection is created on demand by CreerNouvelleConnexion, which hands the server side to
 * Kestrel's connection dispatcher and returns the client side as an InMemoryConnection. Every
 * connection draws on the single memory pool created with the transport and released in Dispose. A
 * background task disposes each connection once its ConnectionClosed token fires.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.AspNetCore.Server.Kestrel.Core.Internal;
using Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal;
using System.Buffers;

namespace Framework.Asp.Kestrel.Transport
{
    public sealed class TransportMemoire : ITransport, IDisposable
    {
        private readonly TransportMemoireFactory transportFactory;
        private readonly IEndPointInformation endPointInformation;
        private readonly IConnectionDispatcher connectionDispatcher;
        private MemoryPool<byte> _memoryPool = KestrelMemoryPool.Create();

        internal TransportMemoire(TransportMemoireFactory transportFactory, IEndPointInformation endPointInformation, IConnectionDispatcher connectionDispatcher)
        {
            this.transportFactory = transportFactory ?? throw new ArgumentNullException(nameof(transportFactory));
            this.endPointInformation = endPointInformation ?? throw new ArgumentNullException(nameof(endPointInformation));
            this.connectionDispatcher = connectionDispatcher ?? throw new ArgumentNullException(nameof(connectionDispatcher));
        }

        /// <summary>
        /// Turns a token into a task that completes when the token is cancelled. A token that is
        /// already cancelled gives a completed task at once.
        /// </summary>
        private static Task CancellationTokenAsTask(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            var tcs = new TaskCompletionSource<object>();
            token.Register(() => tcs.SetResult(null));
            return tcs.Task;
        }

        public Task BindAsync()
        {
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            return Task.CompletedTask;
        }

        public Task UnbindAsync() => Task.CompletedTask;

        public InMemoryConnection CreerNouvelleConnexion()
        {
            var transportConnection = new InMemoryTransportConnection(_memoryPool);
            // Not awaited: the method runs synchronously up to its first await, so the dispatcher
            // has the connection before it is returned, and the wait for closure continues in the
            // background.
            HandleConnection(transportConnection);
            return new InMemoryConnection(transportConnection);
        }

        /// <summary>
        /// Kestrel runs the connection's pipeline on its own once OnConnection returns; the
        /// connection is disposed only after the client has closed it.
        /// </summary>
        private async Task HandleConnection(InMemoryTransportConnection transportConnection)
        {
            connectionDispatcher.OnConnection(transportConnection);

            // Holds the connection open until its ConnectionClosed token fires, then disposes it.
            await CancellationTokenAsTask(transportConnection.ConnectionClosed).ConfigureAwait(false);

            transportConnection.Dispose();
        }

        #region IDisposable Support
        private bool disposedValue = false;

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Releases the pool shared by every connection this transport created.
                    _memoryPool.Dispose();
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
