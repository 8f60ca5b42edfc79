/*
 * Hosts a WebSocket endpoint on loopback through HttpListener and answers each complete text
 * message with the controller's Dispatch result. Start launches a background accept loop and
 * returns at once. Each connection runs in its own unawaited task, and all of these tasks share
 * one controller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebSocketServer
{
    /// <summary>
    /// 作用：在127.0.0.1上接受WebSocket连接，以控制器的返回值回复每条文本消息
    /// </summary>
    public class Server
    {
        private HttpListener listener = new HttpListener();
        private Controller controller;

        public Server(int _port, Controller _controller)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            controller = _controller;
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                // Serve is not awaited, so the loop goes back to accepting new connections while
                // earlier ones are still open.
                while (true)
                    _ = Serve(await listener.GetContextAsync());
            });
        }

        private async Task Serve(HttpListenerContext context)
        {
            using WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            byte[] buffer = new byte[4096];
            while (true)
            {
                // A fresh stream for each message gathers the frames until EndOfMessage, so a
                // message longer than the 4096-byte buffer still arrives whole.
                MemoryStream message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                // A close frame is acknowledged and ends this connection's loop.
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    return;
                }
                // Binary messages are read in full but get no reply.
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    string reply = controller.Dispatch(Encoding.UTF8.GetString(message.ToArray()));
                    await socket.SendAsync(Encoding.UTF8.GetBytes(reply), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
        }
    }
}
