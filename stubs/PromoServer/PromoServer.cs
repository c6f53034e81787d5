// Plain stand-in for the promo server: reached as an HTTP proxy, it answers /android/unity/apps2.php
// from a catalogue file (market|category|url|icon|title|description a line) and serves other paths as files beside it.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class PromoServer
{
    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args[1]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static int Start(int port, string catalogue)
    {
        catalogue = Path.GetFullPath(catalogue);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Answer(client, catalogue));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Answer(TcpClient client, string catalogue)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            var uri = new Uri(new Uri("http://promo.example"), request.Length > 1 ? request[1] : "/");
            Console.WriteLine(uri.PathAndQuery);
            byte[] body = uri.AbsolutePath == "/android/unity/apps2.php" ? Apps(catalogue, HttpUtility.ParseQueryString(uri.Query)) : Serve(catalogue, uri.AbsolutePath);
            string status = body == null ? "404 Not Found" : "200 OK";
            body ??= new byte[0];
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }

    static byte[] Apps(string catalogue, NameValueCollection query)
    {
        string category = query["kDesiredCategory"];
        var apps = File.ReadLines(catalogue).Select(line => line.Split('|'))
            .Where(app => app.Length == 6 && app[0] == query["market"] && (string.IsNullOrEmpty(category) || category == "All" || app[1] == category));
        return Encoding.UTF8.GetBytes("^" + string.Concat(apps.Select(app => string.Join("|", app.Skip(2)) + ";")));
    }

    static byte[] Serve(string catalogue, string path)
    {
        string file = Path.Combine(Path.GetDirectoryName(catalogue), path.TrimStart('/'));
        return File.Exists(file) ? File.ReadAllBytes(file) : null;
    }
}
