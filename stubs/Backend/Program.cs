// Stand-in for the game's web backend (check.php, promo.php), served on loopback only.
using System;
using System.IO;
using System.Net;
using System.Text;

static class Program
{
    const string Version = "1.0";        // Definitions.VERSION
    const string BuildVersion = "1.07";  // Definitions.BuildVersion

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string needUpdate = args.Length > 1 ? args[1] : "0";  // 1: check.php asks for an update
        string root = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        Console.WriteLine("backend listening on " + root);
        byte[] png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "promo.png"));  // a blank placeholder image
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            string path = ctx.Request.Url.AbsolutePath;
            byte[] body;
            string type = "text/plain";
            int status = 200;
            if (path.EndsWith("/check.php"))
                body = Encoding.UTF8.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "," + Version + "," + needUpdate + "," + BuildVersion + ",0,127.0.0.1");
            else if (path.EndsWith("/promo.php"))
                body = Encoding.UTF8.GetBytes("1,https://www.talvoria.example/promo," + root + "promo.png");
            else if (path.EndsWith("/promo.png"))
            {
                body = png;
                type = "image/png";
            }
            else
            {
                body = Encoding.UTF8.GetBytes("not found");
                status = 404;
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + status + " (" + body.Length + " bytes)");
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
