// Stand-in for the game's web server: the server-time address (MainView.GetServerTimeSp) and the award post
// (Utils.RequestPixelPaint) the scripts call. A small HTTP server on 127.0.0.1; the host starts it on a free port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer
{
    // Moves the server's clock by whole days (env ARCHER_SERVER_DAY_OFFSET for the host).
    public static int DayOffset = int.TryParse(Environment.GetEnvironmentVariable("ARCHER_SERVER_DAY_OFFSET"), out var d) ? d : 0;
    public static string Address { get; private set; }
    public static readonly List<string> Awards = new List<string>();
    static HttpListener listener;

    // Seconds since 1970 (UTC), as the script reads "timestamp" (it adds 8 hours itself).
    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + DayOffset * 86400L;

    public static string Start()
    {
        if (listener != null) return Address;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Address = "127.0.0.1:" + port;
        new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
        return Address;
    }

    public static void Stop()
    {
        listener?.Close();
        listener = null;
        Address = null;
    }

    static void Serve()
    {
        var l = listener;
        while (l.IsListening)
        {
            HttpListenerContext c;
            try { c = l.GetContext(); } catch (Exception) { return; }
            try { Answer(c); } catch (Exception e) { Console.WriteLine("[server] " + e.Message); }
        }
    }

    static void Answer(HttpListenerContext c)
    {
        string path = c.Request.Url.AbsolutePath, reply;
        string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
        int status = 200;
        if (path.EndsWith("/visit_time"))
            reply = "{\"timestamp\":" + Now + "}";
        else if (path.EndsWith("/price/award") && c.Request.HttpMethod == "POST")
        {
            lock (Awards) Awards.Add(body);
            Console.WriteLine("[server] award " + body);
            reply = "{\"err_msg\":\"OK\",\"result\":{}}";
        }
        else
        {
            status = 404;
            reply = "{\"err_msg\":\"not found\"}";
        }
        var bytes = Encoding.UTF8.GetBytes(reply);
        c.Response.StatusCode = status;
        c.Response.ContentType = "application/json";
        c.Response.ContentLength64 = bytes.Length;
        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
        c.Response.Close();
    }
}
