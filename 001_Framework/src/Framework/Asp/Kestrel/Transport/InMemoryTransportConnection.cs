using System;
using System.Buffers;
using System.IO.Pipelines;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal;

namespace Framework.Asp.Kestrel.Transport
{
    /// <summary>
    /// Connexion Kestrel sans socket. Kestrel crée les pipes de la connexion (Transport pour lui,
    /// Application pour le transport) quand elle lui est remise : le client écrit alors la requête
    /// dans Input et lit la réponse dans Output.
    /// </summary>
    public class InMemoryTransportConnection : TransportConnection, IDisposable
    {
        private static long numeroConnexion;

        private readonly CancellationTokenSource connexionFermee = new CancellationTokenSource();
        private readonly MemoryPool<byte> memoryPool;

        public InMemoryTransportConnection(MemoryPool<byte> memoryPool)
        {
            this.memoryPool = memoryPool;
            ConnectionId = "memoire-" + Interlocked.Increment(ref numeroConnexion);
            LocalAddress = IPAddress.Loopback;
            RemoteAddress = IPAddress.Loopback;
            ConnectionClosed = connexionFermee.Token;
        }

        public override MemoryPool<byte> MemoryPool => memoryPool;

        public override PipeScheduler InputWriterScheduler => PipeScheduler.ThreadPool;

        public override PipeScheduler OutputReaderScheduler => PipeScheduler.ThreadPool;

        /// <summary>
        /// Signale la fin de la connexion à Kestrel et à TransportMemoire.
        /// </summary>
        public void OnClosed()
        {
            if (!connexionFermee.IsCancellationRequested)
            {
                // Hors du thread appelant : les continuations de Kestrel ne s'exécutent pas ici.
                Task.Run(() => connexionFermee.Cancel());
            }
        }

        public void Dispose()
        {
            connexionFermee.Dispose();
        }
    }
}
