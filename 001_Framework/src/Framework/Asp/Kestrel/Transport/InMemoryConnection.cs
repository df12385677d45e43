/*
 * Lets code talk HTTP to a Kestrel server in the same process, with no socket: a raw request
 * string goes into the transport connection's Input pipe, and the response is read back as text.
 * One RawStream over the connection's Output and Input pipes backs both the ASCII writer and the
 * reader. EnvoyerRequete writes and flushes the whole request first, then reads until the stream
 * ends. Reset and ShutdownSend end the client's sending side, and Dispose releases the reader,
 * stream and writer and completes both pipes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Server.Kestrel.Core.Adapter.Internal;

namespace Framework.Asp.Kestrel.Transport
{
    public class InMemoryConnection : IDisposable
    {
        /// <summary>
        /// Appears only in the text of the timeout message below.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);

        private readonly RawStream _stream;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;

        private InMemoryTransportConnection TransportConnection { get; }
        public InMemoryConnection(InMemoryTransportConnection transportConnection)
        {
            _stream = new RawStream(transportConnection.Output, transportConnection.Input);
            // The reader detects a byte order mark, and otherwise decodes the response as UTF-8.
            _reader = new StreamReader(_stream, true);
            // ASCII encoding turns any non-ASCII character in the request into '?', so requests
            // must be plain ASCII text.
            _writer = new StreamWriter(_stream, Encoding.ASCII);

            TransportConnection = transportConnection;
        }

        public void Reset()
        {
            // Completing the Input pipe with an exception makes the reading side see a reset
            // connection rather than a normal end of data.
            TransportConnection.Input.Complete(new ConnectionResetException(string.Empty));
            TransportConnection.OnClosed();
        }

        public void ShutdownSend()
        {
            // Completing the Input pipe without an error is a normal end of request data, and the
            // response can still be read from Output.
            TransportConnection.Input.Complete();
            TransportConnection.OnClosed();
        }

        /// <summary>
        /// Returns an empty string if the connection is aborted, disposed or fails with an
        /// IOException; any other failure is thrown as an IOException.
        /// </summary>
        public async Task<string> EnvoyerRequete(string rawRequeteHttp)
        {
            // Stays empty when one of the exceptions below is swallowed, so callers cannot tell a
            // failure from an empty response.
            string resultat = String.Empty;
            try
            {
                // The full request must be written before reading starts, because Reception blocks
                // until the server ends the stream.
                await Envoi(rawRequeteHttp).ConfigureAwait(false);
                resultat = await Reception().ConfigureAwait(false);
            }
            catch (SocketException se) when (se.SocketErrorCode == SocketError.OperationAborted) { }
            catch (ObjectDisposedException) { }
            catch (IOException) { }
            catch (Exception ex) 
            { 
                // Callers then deal with only one exception type, and the original stays available
                // as the inner exception.
                throw new IOException(ex.Message, ex);
            }

            return resultat;
        }

        private async Task Envoi(string requete)
        {
            // Write only buffers the characters inside the StreamWriter; nothing reaches the pipe
            // until the flushes below.
            _writer.Write(requete);
            await _writer.FlushAsync().ConfigureAwait(false);
            await _writer.FlushAsync().ConfigureAwait(false);
            // The writer's flush encodes into _stream, and this flush pushes those bytes on to the
            // pipe.
            await _stream.FlushAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads in 128-char chunks until the end of stream, which the server reaches when it
        /// closes the connection after its response (Connection: close).
        /// </summary>
        private async Task<string> Reception()
        {
            StringBuilder resultat = new StringBuilder();
            const int expectedLength = 128;
            char[] actual = new char[expectedLength];
            int offset = 0;
            int c = 0;
            try
            {
                do
                {
                    // Clearing the buffer keeps characters from the previous chunk out of a
                    // shorter read.
                    Array.Clear(actual, 0, expectedLength);
                    // Returns 0 only at the end of the stream. For example, a 300-character
                    // response arrives as reads of 128, 128 and 44 characters, then a read of 0
                    // ends the loop.
                    c = await _reader.ReadAsync(actual, 0, actual.Length).ConfigureAwait(false);
                    if (c == 0)
                    {
                        break;
                    }
                    resultat.Append(actual, 0, c);
                }
                while (c > 0);
            }
            catch (TimeoutException ex) when (offset != 0)
            {
                throw new TimeoutException(
                    $"Did not receive a complete response within {Timeout}.{Environment.NewLine}{Environment.NewLine}" +
                    $"Actual:{Environment.NewLine}" +
                    $"{new string(actual, 0, offset)}{Environment.NewLine}",
                    ex);
            }
            return resultat.ToString();
        }

        #region IDisposable Support
        /// <summary>
        /// Makes a second Dispose call a no-op, so the pipes are completed only once.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The reader, stream and writer are released before both pipes are completed
                    // and the transport connection is told it is closed.
                    _reader.Dispose();
                    _stream.Dispose();
                    _writer.Dispose();
                    TransportConnection.Input.Complete();
                    TransportConnection.Output.Complete();
                    TransportConnection.OnClosed();
                }

                disposedValue = true;
            }
        }

        // Ce code a été ajouté pour implémenter correctement le modèle supprimable.
        public void Dispose()
        {
            // Ne modifiez pas ce code. Placez le code de nettoyage dans Dispose(bool disposing) ci-dessus.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
