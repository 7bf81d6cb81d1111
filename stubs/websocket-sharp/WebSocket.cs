// Small working replacement for websocket-sharp's WebSocketSharp.WebSocket client (the NuGet build fails after connecting
// on .NET 10): a WebSocket client over System.Net.WebSockets.ClientWebSocket. Connect() connects and returns; the text
// messages received are then raised as OnMessage on a background thread, as websocket-sharp does.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace WebSocketSharp
{
    public class WebSocket
    {
        readonly Uri url;
        readonly ClientWebSocket socket = new ClientWebSocket();

        public event EventHandler OnOpen;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<ErrorEventArgs> OnError;
        public event EventHandler<CloseEventArgs> OnClose;

        public WebSocket(string url) { this.url = new Uri(url); }

        public bool IsAlive => socket.State == WebSocketState.Open;

        public void Connect()
        {
            try
            {
                socket.ConnectAsync(url, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, new ErrorEventArgs(e.Message));
                throw;
            }
            OnOpen?.Invoke(this, EventArgs.Empty);
            new Thread(Receive) { IsBackground = true, Name = "WebSocket " + url }.Start();
        }

        public void Close()
        {
            if (socket.State == WebSocketState.Open)
                socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).GetAwaiter().GetResult();
        }

        // Reads whole messages until the connection closes; each text message is raised as OnMessage.
        void Receive()
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                            socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).GetAwaiter().GetResult();
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    // Binary messages are dropped here, whereas websocket-sharp also raises
                    // OnMessage for them, with the bytes in RawData.
                    if (result.MessageType == WebSocketMessageType.Text)
                        OnMessage?.Invoke(this, new MessageEventArgs(Encoding.UTF8.GetString(message.ToArray())));
                    message.SetLength(0);
                }
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, new ErrorEventArgs(e.Message));
            }
            OnClose?.Invoke(this, new CloseEventArgs((ushort)(socket.CloseStatus ?? WebSocketCloseStatus.Empty), socket.CloseStatusDescription ?? ""));
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public string Data { get; }

        internal MessageEventArgs(string data) { Data = data; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public string Message { get; }

        internal ErrorEventArgs(string message) { Message = message; }
    }

    public class CloseEventArgs : EventArgs
    {
        public ushort Code { get; }
        public string Reason { get; }

        internal CloseEventArgs(ushort code, string reason) { Code = code; Reason = reason; }
    }
}
