// Stand-in for Calsator's file server and game server (not the real ones), on 127.0.0.1 only.
// FileServer serves a folder's files over HTTP GET (404 for a missing file, 200 for a folder);
// GameServer answers every UDP datagram, as the game server answers the launcher's "ping".
// Run: dotnet run --project stubs/Servers -- <folder> [httpPort=8000] [udpPort=7777]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class FileServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string folder;

    public string Url { get; }

    public FileServer(string folder, int port = 0)
    {
        this.folder = Path.GetFullPath(folder);
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string path = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
            byte[] body = File.Exists(path) ? File.ReadAllBytes(path)
                : Directory.Exists(path) ? Encoding.UTF8.GetBytes(string.Join("\n", Directory.GetFileSystemEntries(path)))
                : null;
            context.Response.StatusCode = body == null ? 404 : 200;
            body ??= Encoding.UTF8.GetBytes("404");
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}

public sealed class GameServer : IDisposable
{
    readonly UdpClient udp;

    public int Port { get; }

    public GameServer(int port = 0)
    {
        udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            UdpReceiveResult received;
            try { received = await udp.ReceiveAsync(); }
            catch (Exception) { return; }
            byte[] reply = Encoding.ASCII.GetBytes("pong");
            await udp.SendAsync(reply, reply.Length, received.RemoteEndPoint);
        }
    }

    public void Dispose() => udp.Close();
}

static class Program
{
    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : ".";
        using var files = new FileServer(folder, args.Length > 1 ? int.Parse(args[1]) : 8000);
        using var game = new GameServer(args.Length > 2 ? int.Parse(args[2]) : 7777);
        Console.WriteLine($"Serveur de fichiers : {files.Url} ({Path.GetFullPath(folder)}) ; serveur de jeu : UDP 127.0.0.1:{game.Port}");
        Thread.Sleep(Timeout.Infinite);
    }
}
