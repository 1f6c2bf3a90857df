// The host's stand-in for the internet: a loopback HTTP responder that the boot scene's connection check probes.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Host
{
    /// <summary>
    /// Answers every HTTP request on 127.0.0.1 (a free port) with "200 OK", so CheckInternetConnection's
    /// probes find the device online without reaching the hosts that the code names.
    /// </summary>
    internal sealed class LoopbackResponder : IDisposable
    {
        private static readonly byte[] _response = Encoding.ASCII.GetBytes(
            "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");

        private readonly TcpListener _listener;
        private readonly Thread _thread;
        private volatile bool _stopped;

        public LoopbackResponder()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _thread = new Thread(acceptLoop) { IsBackground = true, Name = "LoopbackResponder" };
            _thread.Start();
        }

        public int Port { get; private set; }

        /// <summary>The address as CheckInternetConnection lists it (it prefixes "http://").</summary>
        public string PingAddress
        {
            get { return "127.0.0.1:" + Port + "/"; }
        }

        public void Dispose()
        {
            _stopped = true;
            try
            {
                _listener.Stop();
            }
            catch (SocketException)
            {
            }
        }

        private void acceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => answer(client));
            }
        }

        private static void answer(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 2000;
                    // Read the request head (up to the blank line), then answer.
                    byte[] buffer = new byte[4096];
                    StringBuilder head = new StringBuilder();
                    while (head.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                        {
                            break;
                        }
                        head.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }
                    stream.Write(_response, 0, _response.Length);
                    stream.Flush();
                }
                catch (Exception)
                {
                    // A probe that gives up early is no concern of the responder.
                }
            }
        }
    }
}
