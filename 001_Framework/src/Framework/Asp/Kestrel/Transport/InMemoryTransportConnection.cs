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
    /// Connexion Kestrel sans socket : deux pipes en mémoire. Kestrel lit et écrit par Transport ;
    /// le client écrit la requête dans Input et lit la réponse dans Output (côté Application).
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

            var options = new PipeOptions(memoryPool, useSynchronizationContext: false);
            var requete = new Pipe(options);
            var reponse = new Pipe(options);
            Transport = new TuyauDouble(requete.Reader, reponse.Writer);
            Application = new TuyauDouble(reponse.Reader, requete.Writer);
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

        private sealed class TuyauDouble : IDuplexPipe
        {
            public TuyauDouble(PipeReader input, PipeWriter output)
            {
                Input = input;
                Output = output;
            }

            public PipeReader Input { get; }

            public PipeWriter Output { get; }
        }
    }
}
