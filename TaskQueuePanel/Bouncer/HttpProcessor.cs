/*
 * Serves one accepted TCP connection as a minimal HTTP/1.0 file server. process opens a reader and
 * a writer over the socket stream and loops: each pass parses a request line, reads the headers,
 * then answers through writeURL. Only GET requests whose URL starts with "/" and whose protocol
 * starts with "HTTP/" are served; any other input gets an error page from writeError and ends the
 * loop. writeURL maps the URL onto the document root, refuses paths that resolve outside it, and
 * lets the server's rewrite callback answer before streaming the file itself. Every response
 * header goes through writeResult, which reads the keepAlive flag set in process, while the static
 * threads count is shared by all processors and decides both keep-alive and the overload reply.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Threading;

namespace TaskQueue.Bouncer
{
    public class HttpProcessor
    {
        /// <summary>
        /// Number of processors now inside process, across all connections; it is changed with
        /// Interlocked and read plainly, allowing keep-alive only at 100 or fewer and answering 503
        /// above 500.
        /// </summary>
        static int threads;
        /// <summary>
        /// Copied once at construction, so a later change to HttpServer.verbose reaches only new
        /// connections.
        /// </summary>
        bool verbose = HttpServer.verbose;
        Socket s;
        /// <summary>
        /// Copy buffer for file bodies, so a file is sent in chunks of at most 4096 bytes.
        /// </summary>
        byte[] bytes = new byte[4096];
        NetworkStream ns;
        StreamReader sr;
        StreamWriter sw;
        /// <summary>
        /// The three space-separated parts of the latest request line; url is kept after %XX
        /// unescaping.
        /// </summary>
        string method, url, protocol;
        /// <summary>
        /// Keys are the header names exactly as the client wrote them, and Hashtable compares them
        /// case-sensitively, so "Connection" matches only that spelling.
        /// </summary>
        Hashtable headers;
        string request;
        /// <summary>
        /// Set to true in process; nothing here sets it back to false, so it holds for the rest of
        /// the connection.
        /// </summary>
        bool keepAlive;
        /// <summary>
        /// Counts request lines attempted on this connection; used only in verbose output.
        /// </summary>
        int numRequests;
        FileInfo docRootFile;
        HttpServer server;

        public HttpProcessor(HttpServer server, String docRoot, Socket s)
        {
            this.server = server;
            this.s = s;
            docRootFile = new FileInfo(docRoot);
            headers = new Hashtable();
        }
        public void process()
        {
            try
            {
                // Counted before any stream is opened and decremented in finally, so the shared
                // count stays balanced even when opening the streams throws.
                Interlocked.Increment(ref
                threads);
                ns = new NetworkStream(s, FileAccess.ReadWrite);
                // Reader and writer share one NetworkStream; writeResult flushes the writer before
                // file bytes go straight to ns, which keeps the header ahead of the body.
                sr = new StreamReader(ns);
                sw = new StreamWriter(ns);
                while (parseRequest())
                {
                    if (readHeaders())
                    {
                        // Keep-alive needs the exact header value "Keep-Alive" and no more than
                        // 100 active processors.
                        if (threads <= 100 && "Keep-Alive".Equals(headers["Connection"]))
                        {
                            keepAlive = true;
                        }
                        writeURL();
                        if (!keepAlive)
                        {
                            ns.Close();
                            s.Shutdown(SocketShutdown.Both);
                            break;
                        }
                    }
                    else
                    {
                        // Bad or cut headers end the connection: what follows is no request.
                        break;
                    }
                }
            }
            catch (IOException)
            {
                // The client went away; only this connection ends.
            }
            finally
            {
                Interlocked.Decrement(ref
                threads);
                s.Close();
            }
        }
        /// <summary>
        /// Reads and checks one request line; false ends the connection loop, after an error page
        /// has been written when the line was malformed.
        /// </summary>
        public bool parseRequest()
        {
            numRequests++;
            // Above 500 active connections, every request is answered with 503 before its line is
            // read, and the connection ends.
            if (threads > 500)
            {
                writeError(503, "Server temporarily overloaded");
                return false;
            }
            try
            {
                // Reset first, so a read that throws is treated like end of stream below.
                request = null;
                request = sr.ReadLine();
            }
            catch (IOException e)
            {
            }
            if (request == null)
            {
                if (verbose)
                    Console.WriteLine("Keep-alive broken after " + numRequests +
                        " requests");
                return false;
            }
            // "GET /a HTTP/1.0" splits into three parts; a raw space inside the URL gives four and
            // a 400 reply.
            String[] x = request.Split(' ');
            if (x.Length != 3)
            {
                writeError(400, "Bad request");
                return false;
            }
            method = x[0];
            if (!method.Equals("GET"))
            {
                writeError(501, method + " not implemented");
                return false;
            }
            url = x[1];
            if (!url.StartsWith("/"))
            {
                writeError(400, "Bad URL");
                return false;
            }
            int p = 0;
            // HexUnescape moves p past a %XX escape, or by one character past a lone %; the search
            // goes on just after the character put in its place, so the loop always ends.
            // "/a%20b" becomes "/a b".
            while ((p = url.IndexOf("%", p)) !=
            -1)
            {
                int start = p;
                url = url.Substring(0, p) + Uri.HexUnescape(url, ref p) +
                url.Substring(p);
                p = start + 1;
            }
            // The protocol is checked after the URL has been unescaped, so a bad URL is reported
            // before a bad protocol.
            protocol = x[2];
            if (!protocol.StartsWith("HTTP/"))
            {
                writeError(400, "Bad protocol: " + protocol);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads header lines up to the blank line; it returns false when the stream ends first or
        /// when a line has no colon, the latter after a 400 reply.
        /// </summary>
        public bool readHeaders()
        {
            String line;
            String h = null;
            while ((line = sr.ReadLine()) != null && line != "")
            {
                if (h != null && Char.IsWhiteSpace(line[0]))
                {
                    // A line starting with whitespace continues the previous header, and it is
                    // appended with its leading whitespace kept.
                    headers[h] = headers[h] + line;
                    continue;
                }
                int i = line.IndexOf(":");
                if (i != -1)
                {
                    // The name is not trimmed, and a repeated header replaces the earlier value.
                    h = line.Substring(0, i);
                    String v = line.Substring(i + 1).Trim();
                    if (verbose)
                        Console.WriteLine(h + ": " + v);
                    headers[h] = v;
                }
                else
                {
                    writeError(400, "Bad header: " + line);
                    return false;
                }
            }
            // True only when the loop stopped at the blank line.
            return line != null;
        }
        public void writeURL()
        {
            try
            {
                // URL slashes become backslashes, so "/docs/a.html" is joined to the root as
                // "\docs\a.html".
                String f = url.Replace('/', '\\');

                // A bare "/" is mapped to index.html only when that file exists; otherwise the
                // root folder itself is opened below.
                if (f.Equals("\\") && File.Exists(docRootFile + @"\index.html"))
                {
                    f = @"\index.html";
                }

                FileInfo fileName = new FileInfo(docRootFile + f);
                // FullName resolves "." and ".." segments, so the check below sees the real
                // target, not the text of the URL.
                f = fileName.FullName;

                // The root gets exactly one trailing separator, so C:\www does not accept
                // C:\www2\a, since "C:\www2\a\" does not start with "C:\www\".
                string root = docRootFile.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                // A separator is added to f as well so that the root folder itself passes; the
                // comparison ignores case.
                if (!(f + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    writeForbidden();
                }
                else
                {
                    // A positive length means the host callback has answered, header included, in
                    // place of the file. Zero, no handler or an exception in the handler falls
                    // back to the file.
                    int length = server.FireUrlReWrite(this, ns, fileName);
                    if (length > 0)
                    {
                        ns.Flush();
                    }
                    else
                    {
                        // Closed on every path, a failed write included.
                        using (FileStream file = new FileStream(f, FileMode.Open, FileAccess.Read))
                        {
                            // Content-Length comes from FileInfo, and the loop stops after that
                            // many bytes or at end of file, so the body never runs past the
                            // announced length.
                            long l = fileName.Length;
                            writeSuccess(l);
                            BufferedStream bs = new BufferedStream(file);
                            int read;
                            // Each read asks for no more than both the buffer size and the bytes
                            // still due.
                            while (l > 0 && (read = bs.Read(bytes, 0, (int)Math.Min(l, bytes.Length))) != 0)
                            {
                                ns.Write(bytes, 0, read);
                                l -= read;
                            }
                            ns.Flush();
                            bs.Close();
                        }
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                writeFailure();
            }
            catch (DirectoryNotFoundException e)
            {
                // A missing folder in the path is answered with 403, not 404.
                writeForbidden();
            }
            catch (UnauthorizedAccessException e)
            {
                // A folder, or a file that may not be read.
                writeForbidden();
            }
        }
        public void writeSuccess(long length)
        {
            writeResult(200, "OK", length);
        }
        public void writeFailure()
        {
            writeError(404, "File not found");
        }
        public void writeForbidden()
        {
            writeError(403, "Forbidden");
        }
        public void writeError(int status, string message)
        {
            // The body is one heading that repeats the status, e.g. "<h1>HTTP/1.0 404 File not
            // found</h1>", and its character count is sent as Content-Length.
            string page = "<h1>HTTP/1.0 " + status + " " + message + "</h1>";
            writeResult(status, message, page.Length);
            this.sw.Write(page);
            this.sw.Flush();
        }
        /// <summary>
        /// Writes an HTTP/1.0 status line, Content-Length, a Connection header that follows
        /// keepAlive, and the blank line, then flushes so that raw stream writes come after the
        /// header.
        /// </summary>
        public void writeResult(int status, string message, long length)
        {
            if (verbose)
            {
                Console.WriteLine(request + " " + status + " " + numRequests);
            }
            sw.Write("HTTP/1.0 " + status + " " + message + "\r\n");
            sw.Write("Content-Length: " + length + "\r\n");
            if (keepAlive)
                sw.Write("Connection: Keep-Alive\r\n");
            else
                sw.Write("Connection: close\r\n");
            sw.Write("\r\n");
            sw.Flush();
        }
    }
}
