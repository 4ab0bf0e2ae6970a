/*
 * Serves each connection on its own background thread: it reads the request line and headers, then
 * a posted body of Content-Length characters, logs the request, writes the response from answer
 * and closes. The accept loop runs until Dispose stops the listener, whose exception ends it.
 * answer must be set before the first request and is called from those worker threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// An HTTP server on 127.0.0.1 standing in for the game's CDN and download hosts, reached directly or
/// as the http_proxy (a proxied request names the absolute URL). It answers by path (null: 404),
/// honours "Range: bytes=N-", records each request as "METHOD path N" and each posted body with the
/// request's target in posts.
/// </summary>
public class LoopbackServer : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which url reads back.
    /// </summary>
    private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly List<string> requests = new List<string>();
    public readonly List<string[]> posts = new List<string[]>();
    public Func<string, byte[]> answer;

    public LoopbackServer()
    {
        m_listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }) { IsBackground = true }.Start();
    }

    public string url
    {
        get { return "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port; }
    }

    public int Count(string text)
    {
        lock (requests) return requests.FindAll(r => r.Contains(text)).Count;
    }

    private void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] line = reader.ReadLine().Split(' ');
                int from = 0, length = 0;
                for (string h = reader.ReadLine(); !string.IsNullOrEmpty(h); h = reader.ReadLine())
                {
                    // Only the start of the range is read: "bytes=100-" gives 100.
                    if (h.StartsWith("Range: bytes=", StringComparison.OrdinalIgnoreCase)) from = int.Parse(h.Substring(13).TrimEnd('-'));
                    if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(h.Substring(15));
                }
                char[] posted = new char[length];
                for (int read = 0; read < length; ) read += reader.Read(posted, read, length - read);
                string path = new Uri(new Uri("http://host"), line[1]).AbsolutePath;
                lock (requests)
                {
                    if (line[0] == "POST") posts.Add(new[] { line[1], new string(posted) });
                    requests.Add(line[0] + " " + path + " " + from);
                }
                byte[] body = answer(path);
                // A non-zero range start gives 206 and the body from that byte: for a 100-byte
                // body and "bytes=40-", Content-Length is 60.
                string status = body == null ? "404 Not Found" : from > 0 ? "206 Partial Content" : "200 OK";
                if (body == null)
                {
                    body = new byte[0];
                    // A 404 has an empty body, so the range start is reset to keep the length and
                    // the write at zero.
                    from = 0;
                }
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + (body.Length - from) + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                // A HEAD request gets the headers only.
                if (line[0] != "HEAD") stream.Write(body, from, body.Length - from);
            }
        }
        catch (Exception)
        {
            // the client went away
        }
    }

    public void Dispose()
    {
        m_listener.Stop();
    }
}
