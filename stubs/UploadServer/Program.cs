// Stand-in for the plug-in's upload server, which can't be reached here.
// Run: mono UploadServer.exe <port>; the plug-in reaches it through http_proxy=http://127.0.0.1:<port>.
using System;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
    public static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://*:{args[0]}/");
        listener.Start();
        Console.WriteLine($"Listening on port {args[0]}");
        while (true)
        {
            var context = listener.GetContext();
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url}");
            Console.WriteLine(new StreamReader(context.Request.InputStream).ReadToEnd());
            context.Response.Close(Encoding.UTF8.GetBytes("saved"), true);
        }
    }
}
