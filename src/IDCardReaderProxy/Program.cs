/*
 * Starts the WebSocket server on the port given as the first argument, or on 9000, and prints
 * every TestEvent to the console.
 */
using System;
using System.Threading;
using WebSocketServer;

namespace IDCardReaderProxy
{
    /// <summary>
    /// 作用：程序入口，在127.0.0.1上启动WebSocket服务
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9000;
            TestEvent.Raised += Console.WriteLine;

            Server server = new Server(port, new apiController(new IDReaderService()));
            server.Start();
            Console.WriteLine("Listening on ws://127.0.0.1:" + port + "/");

            // Server.Start returns at once, so the main thread has to block to keep the process
            // alive.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
