/*
 * Talks to a real Server over a ClientWebSocket on loopback. Whenever the socket is not open, Ask
 * first starts a server on a free port and connects to it. It then sends one text message and
 * parses the single reply frame as JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WebSocketServer;
using Xunit;

namespace IDCardReaderProxy.Tests
{
    public class ServerTest
    {
        private ClientWebSocket socket = new ClientWebSocket();

        private async Task<JsonElement> Ask(string message)
        {
            if (socket.State != WebSocketState.Open)
            {
                // Binding to port 0 lets the OS pick a free port, and the port is released again
                // so the Server's HttpListener can take it.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // The server is never stopped here, so its accept loop keeps running on a
                // background task.
                new Server(port, new apiController(new IDReaderService())).Start();
                await socket.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/"), CancellationToken.None);
            }
            await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
            byte[] buffer = new byte[4096];
            // Only one receive is made, so a reply must fit in 4096 bytes and arrive in a single
            // frame.
            WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            return JsonDocument.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count)).RootElement;
        }

        [Fact]
        public async Task AnswersAnActionOverTheSocket()
        {
            Assert.Equal("1.4.1.0", (await Ask("getVersion")).GetProperty("versionSerial").GetString());
        }

        [Fact]
        public async Task ReportsAMessageThatNamesNoActionAndKeepsServing()
        {
            ConcurrentQueue<string> events = new ConcurrentQueue<string>();
            // The queue is concurrent because events are raised on the server's task threads, not
            // on the test's thread.
            TestEvent.Raised += events.Enqueue;
            // Names are case-sensitive, and members of object are no actions.
            foreach (string message in new[] { "", "getversion", "ToString" })
            {
                JsonElement reply = await Ask(message);
                Assert.Equal(-1, reply.GetProperty("resultFlag").GetInt32());
                Assert.Equal("未知的动作：" + message, reply.GetProperty("errorMsg").GetString());
                // The controller's error handler raises the failure as an event prefixed with
                // "exception:", and it reaches this queue through TestEvent.
                Assert.Contains("exception:未知的动作：" + message, events);
            }
            // After three failures the same connection still answers a valid action, which shows
            // that errors do not close it.
            Assert.Equal(0, (await Ask("getVersion")).GetProperty("resultFlag").GetInt32());
            // Unsubscribing keeps later tests from adding to this queue.
            TestEvent.Raised -= events.Enqueue;
        }
    }
}
