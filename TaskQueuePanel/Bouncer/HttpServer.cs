/*
 * Owns the listening socket and the settings of the file server. listen binds to the address and
 * port, accepts connections in an endless loop and gives each one its own thread running an
 * HttpProcessor, which keeps a reference back to this server. Hosts may subscribe to urlRewrite;
 * processors call FireUrlReWrite before serving a file, and a positive return means the handler
 * has already written the response. StartServer turns command-line switches into settings, and
 * ServerStart runs listen on a background thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace TaskQueue.Bouncer
{
    public class HttpServer
    {
        public static bool verbose;
        /// <summary>
        /// "*" listens on every IPv4 interface; any other value goes through IPAddress.Parse.
        /// </summary>
        string ip;
        int port;
        string docRoot;
        /// <summary>
        /// Return a positive value once the response has been written to ns; zero or less lets the
        /// processor serve the file.
        /// </summary>
        public delegate int UrlReWrite(HttpServer server, HttpProcessor processor, NetworkStream ns, FileInfo fileName);
        private event UrlReWrite urlRewriteHandler;

        public HttpServer(string ip, int port, string docRoot)
        {
            this.ip = ip;
            this.port = port;
            this.docRoot = docRoot;

        }

        public event UrlReWrite urlRewrite
        {
            // Synchronized accessors lock the server instance, so concurrent subscriptions cannot
            // lose each other's changes.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { urlRewriteHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { urlRewriteHandler -= value; }
        }

        /// <summary>
        /// With several handlers subscribed, all of them run and only the last one's return value
        /// counts.
        /// </summary>
        internal int FireUrlReWrite(HttpProcessor processor, NetworkStream ns, FileInfo fileName)
        {
            int length = 0;

            try
            {
                if (null != urlRewriteHandler)
                {
                    length = urlRewriteHandler(this, processor, ns, fileName);
                }
            }
            catch { length = 0; }

            return length;
        }

        public void listen()
        {
            Socket ls = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress address = ip == "*" ? IPAddress.Any : IPAddress.Parse(ip);

            IPEndPoint localEP = new IPEndPoint(address, port);
            ls.Bind(localEP);
            ls.Blocking = true;
            ls.Listen(-1);
            Console.WriteLine("Http server listening on port " + this.port);
            /* thread for multiple connections */
            while (true)
            {
                try
                {
                    // Accept blocks until a client connects; the new thread is a foreground
                    // thread, so open connections keep the process alive.
                    Socket s = ls.Accept();
                    HttpProcessor p = new HttpProcessor(this, docRoot, s);
                    Thread thread = new Thread(new
                    ThreadStart(p.process));
                    thread.Start();
                }
                catch (NullReferenceException e)
                {
                    Console.WriteLine("Accept failed.  Another process might be bound to port " + this.port);
                }
                catch (SocketException e)
                {
                    // One failed accept does not end the listening.
                    Console.WriteLine("Accept failed: " + e.Message);
                }
            }
        }

        static void usage()
        {
            Console.WriteLine("Usage: httpd [-port port] [-docroot path] [-verbose] [/?]");
        }

        /// <summary>
        /// "/?" or an unknown switch prints usage and returns 1 without starting; "-port" or
        /// "-docroot" without a value prints usage but continues with the default, 8001 or ".".
        /// </summary>
        public static int StartServer(String[] args)
        {
            String docRoot = ".";
            int port = 8001;
            for (int x = 0; x < args.Length; x++)
            {
                switch (args[x])
                {
                    case "/?":
                        usage(); return 1;

                    case "-port":
                        if (x < (args.Length - 1))
                        {
                            // Int32.Parse throws on a non-numeric port, which ends StartServer.
                            port = Int32.Parse(args[++x]);
                        }
                        else
                        {
                            usage();
                        }
                        break;

                    case "-docroot":
                        if (x < (args.Length - 1))
                            docRoot = args[++x];
                        else
                        {
                            usage();
                        }
                        break;

                    case "-verbose":
                        verbose = true;
                        break;

                    default:
                        usage();
                        return 1;
                }
            }

            // Always loopback, so the server is reachable only from this machine; 0 is returned
            // while listening goes on in the background.
            ServerStart("127.0.0.1", port, docRoot);
            return 0;
        }

        /// <summary>
        /// Starts listening on a new background thread, which does not keep the program alive,
        /// and returns at once, so bind errors surface on that thread, not here.
        /// </summary>
        public static HttpServer ServerStart(string ip, int port, string docRoot)
        {
            HttpServer server = new HttpServer(ip, port, docRoot);
            Thread thread = new Thread(new
            ThreadStart(server.listen));
            thread.IsBackground = true;
            thread.Start();

            return server;
        }
    }
}
