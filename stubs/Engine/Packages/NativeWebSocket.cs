// Stand-in for the NativeWebSocket package: a WebSocket client handed on to
// System.Net.WebSockets.ClientWebSocket; received messages wait in a queue until DispatchMessageQueue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public enum WebSocketState { Connecting, Open, Closing, Closed }
    /// <summary>
    /// This stub names only four close codes; the NativeWebSocket package declares more, such as
    /// 1002 and 1011, so those arrive here as unnamed enum values.
    /// </summary>
    public enum WebSocketCloseCode { NotSet = 0, Normal = 1000, Away = 1001, Abnormal = 1006 }

    public delegate void WebSocketOpenEventHandler();
    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);
    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    public class WebSocket
    {
        readonly Uri uri;
        readonly Dictionary<string, string> headers;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);

        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        public WebSocket(string url, Dictionary<string, string> headers = null)
        {
            uri = new Uri(url);
            this.headers = headers ?? new Dictionary<string, string>();
        }

        public WebSocketState State => socket.State switch
        {
            System.Net.WebSockets.WebSocketState.Open => WebSocketState.Open,
            System.Net.WebSockets.WebSocketState.Connecting => WebSocketState.Connecting,
            System.Net.WebSockets.WebSocketState.CloseSent or System.Net.WebSockets.WebSocketState.CloseReceived => WebSocketState.Closing,
            System.Net.WebSockets.WebSocketState.None => WebSocketState.Connecting,
            _ => WebSocketState.Closed,
        };

        /// <summary>Opens the connection and receives until it closes.</summary>
        public async Task Connect()
        {
            WebSocketCloseCode code = WebSocketCloseCode.Abnormal;
            try
            {
                foreach (var header in headers) socket.Options.SetRequestHeader(header.Key, header.Value);
                await socket.ConnectAsync(uri, CancellationToken.None);
                OnOpen?.Invoke();
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (socket.State == System.Net.WebSockets.WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // A close frame without a status is reported as Normal; any other status
                        // is cast straight to the enum.
                        code = (WebSocketCloseCode)(int)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        received.Enqueue(message.ToArray());
                        message.SetLength(0);
                    }
                }
                if (socket.CloseStatus != null) code = (WebSocketCloseCode)(int)socket.CloseStatus.Value;
            }
            catch (Exception e)
            {
                OnError?.Invoke(e.Message);
            }
            OnClose?.Invoke(code);
        }

        public Task SendText(string message) => Send(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);

        async Task Send(byte[] bytes, WebSocketMessageType type)
        {
            await sending.WaitAsync();
            try
            {
                if (socket.State == System.Net.WebSockets.WebSocketState.Open)
                    await socket.SendAsync(new ArraySegment<byte>(bytes), type, true, CancellationToken.None);
            }
            catch (Exception e) { OnError?.Invoke(e.Message); }
            finally { sending.Release(); }
        }

        public async Task Close()
        {
            if (socket.State != System.Net.WebSockets.WebSocketState.Open) return;
            try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
            catch (Exception e) { OnError?.Invoke(e.Message); }
        }

        /// <summary>Hands the queued messages to OnMessage, on the caller's thread.</summary>
        public void DispatchMessageQueue()
        {
            while (received.TryDequeue(out byte[] data)) OnMessage?.Invoke(data);
        }
    }
}
