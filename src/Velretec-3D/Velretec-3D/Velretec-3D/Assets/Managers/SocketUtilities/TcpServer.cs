// TCP server of the remote: listens on one interface of this machine, hands each client's text to a callback and answers it.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SocketUtilities
{
    /// <summary>
    /// StartServer must run first, since it sets the listener, the callback and the buffer size
    /// that the background threads read. One accept thread and one thread per connected client then
    /// run until StopServer, and clients maps each connection's Guid to its socket so that Send and
    /// StopServer can reach it from any thread.
    /// </summary>
    public class TcpServer
    {
        #region Types

        public enum ServerStates
        {
            Stopped,
            Launched
        }

        public class TcpServerEventArgs : EventArgs
        {
            public enum TcpServerEventTypes
            {
                StateChanged,
                Error,
                Info
            }

            public TcpServerEventTypes TcpServerEventType { get; private set; }
            public string Message { get; private set; }

            public TcpServerEventArgs(TcpServerEventTypes tcpServerEventType, string message)
            {
                TcpServerEventType = tcpServerEventType;
                Message = message;
            }
        }

        #endregion

        #region Attributes

        // Raised on the caller's thread for state changes, on the server's threads for the rest.
        public event EventHandler<TcpServerEventArgs> TcpServerEvent;

        #endregion

        #region Accessors

        public ServerStates ServerState { get; private set; }

        #endregion

        #region Variables

        private TcpListener tcpListener;
        /// <summary>
        /// Concurrent because receive threads add and remove entries while Send and StopServer read
        /// them from other threads.
        /// </summary>
        private ConcurrentDictionary<Guid, TcpClient> clients = new ConcurrentDictionary<Guid, TcpClient>();
        private Action<Guid, string> dataReceived;
        /// <summary>
        /// Upper bound on the bytes taken by one Read, so one message can reach dataReceived in
        /// several chunks: with 1024 and a 3000-byte message there are at least three calls.
        /// </summary>
        private int bufferSize;

        #endregion

        #region Methods

        // Listens on the IPv4 address of the interface at interfaceIndex of HostInfos.AdaptaterList.
        // dataReceived gets each chunk a client sends (UTF-8, trailing line break removed) on that client's thread.
        public void StartServer(int interfaceIndex, int port, Action<Guid, string> dataReceived, int bufferSize)
        {
            // A restart closes the previous listener and its clients first; with nothing running
            // this does nothing and raises no StateChanged.
            StopServer();
            this.dataReceived = dataReceived;
            this.bufferSize = bufferSize;

            // The index goes into HostInfos' interface list, so an index past its end throws
            // before anything listens; with port 0 the system picks a free port, which the Info
            // message shows.
            tcpListener = new TcpListener(IPAddress.Parse(HostInfos.GetIpV4CardAddresse(interfaceIndex)), port);
            tcpListener.Start();
            // The listener goes to the thread as its argument, so the thread keeps its own
            // reference after StopServer clears the field.
            new Thread(AcceptClients) { IsBackground = true }.Start(tcpListener);

            SetState(ServerStates.Launched);
            RaiseEvent(TcpServerEventArgs.TcpServerEventTypes.Info, "Listening on " + tcpListener.LocalEndpoint);
        }

        public void StopServer()
        {
            if (tcpListener == null)
            {
                return;
            }

            // The field is cleared before Stop, so when the blocked AcceptTcpClient throws, the
            // accept thread sees its listener is no longer the current one and raises no error.
            TcpListener stoppedListener = tcpListener;
            tcpListener = null;
            stoppedListener.Stop();
            foreach (Guid clientId in clients.Keys)
            {
                // Removed before Close, so the client's receive thread finds its id gone and takes
                // the resulting read failure as a stop, not an error.
                if (clients.TryRemove(clientId, out TcpClient client))
                {
                    client.Close();
                }
            }
            SetState(ServerStates.Stopped);
        }

        public void Send(Guid clientId, string data)
        {
            if (!clients.TryGetValue(clientId, out TcpClient client))
            {
                RaiseEvent(TcpServerEventArgs.TcpServerEventTypes.Error, "Unknown client " + clientId);
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(data);
            // Send can run on several threads at once, so the lock keeps one call's bytes together
            // on the stream; no delimiter is added to the data.
            lock (client)
            {
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
        }

        // Answers data received from the client (same wire format as Send).
        public void Reply(Guid clientId, string data)
        {
            Send(clientId, data);
        }

        private void AcceptClients(object listener)
        {
            TcpListener acceptListener = (TcpListener)listener;
            try
            {
                while (true)
                {
                    new Thread(ReceiveData) { IsBackground = true }.Start(acceptListener.AcceptTcpClient());
                }
            }
            catch (Exception exception)
            {
                // Stopping the listener ends the wait for clients
                if (acceptListener == tcpListener)
                {
                    RaiseError(exception);
                }
            }
        }

        private void ReceiveData(object tcpClient)
        {
            TcpClient client = (TcpClient)tcpClient;
            Guid clientId = Guid.NewGuid();
            // Registered before the first Read, so dataReceived can already answer this client
            // through Send or Reply.
            clients[clientId] = client;
            string clientName = client.Client.RemoteEndPoint + " (" + clientId + ")";
            byte[] buffer = new byte[bufferSize];
            try
            {
                RaiseEvent(TcpServerEventArgs.TcpServerEventTypes.Info, "Client connected: " + clientName);
                NetworkStream stream = client.GetStream();
                int length;
                // Read returns 0 when the client closes its side, which ends the loop with a
                // "disconnected" Info.
                while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Only trailing CR and LF are cut: "hi\r\n" gives "hi", while "a\nb\n" gives
                    // "a\nb".
                    dataReceived(clientId, Encoding.UTF8.GetString(buffer, 0, length).TrimEnd('\r', '\n'));
                }
                RaiseEvent(TcpServerEventArgs.TcpServerEventTypes.Info, "Client disconnected: " + clientName);
            }
            catch (Exception exception)
            {
                // StopServer closes the clients it removes
                if (clients.ContainsKey(clientId))
                {
                    RaiseError(exception);
                }
            }
            // Runs after both a normal end and an error; if StopServer already removed the entry,
            // TryRemove just fails.
            clients.TryRemove(clientId, out _);
            client.Close();
        }

        private void SetState(ServerStates serverState)
        {
            ServerState = serverState;
            RaiseEvent(TcpServerEventArgs.TcpServerEventTypes.StateChanged, serverState.ToString());
        }

        // On a server thread: an exception left there would end the program, so a failing handler is dropped.
        private void RaiseError(Exception exception)
        {
            try
            {
                RaiseEvent(TcpServerEventArgs.TcpServerEventTypes.Error, exception.Message);
            }
            catch (Exception)
            {
            }
        }

        private void RaiseEvent(TcpServerEventArgs.TcpServerEventTypes tcpServerEventType, string message)
        {
            TcpServerEvent?.Invoke(this, new TcpServerEventArgs(tcpServerEventType, message));
        }

        #endregion
    }
}
