using System;
using Microsoft.AspNetCore.Server.Kestrel.Transport.Abstractions.Internal;

namespace Framework.Asp.Kestrel.Transport
{
    /// <summary>
    /// Kestrel transport factory that keeps the most recently created transport in
    /// TransportCourant, so other code can open in-memory connections on it. Create checks both
    /// arguments and then disposes any previous transport, so only one is kept at a time. Disposing
    /// the factory disposes the current transport.
    /// </summary>
    internal sealed class TransportMemoireFactory: ITransportFactory, IDisposable
    {
        public static string PairingToken { get; set; }
        public TransportMemoire TransportCourant { get; private set; }

        // The centralized point of creation for in-memory transports.
        public ITransport Create(IEndPointInformation endPointInformation, IConnectionDispatcher connectionDispatcher)
        {
            if (endPointInformation == null)
            {
                throw new ArgumentNullException(nameof(endPointInformation));
            }

            if (connectionDispatcher == null)
            {
                throw new ArgumentNullException(nameof(connectionDispatcher));
            }
            // Disposing the previous transport releases its memory pool before the replacement is
            // stored.
            TransportCourant?.Dispose();
            return TransportCourant = new TransportMemoire(this, endPointInformation, connectionDispatcher);
        }

        #region IDisposable Support
        /// <summary>
        /// Makes repeated Dispose calls no-ops.
        /// </summary>
        private bool disposedValue = false;

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    TransportCourant?.Dispose();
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
