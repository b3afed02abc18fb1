// Stand-in for the game's web backend (check.php, promo.php), served on loopback only.
using System;
using System.IO;
using System.IO.Compression;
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
        byte[] png = BlankPng(4, 4);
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

    // A white RGBA image, written as a real PNG (signature, IHDR, zlib IDAT, IEND).
    static byte[] BlankPng(int w, int h)
    {
        MemoryStream raw = new MemoryStream();
        for (int y = 0; y < h; y++)
        {
            raw.WriteByte(0);
            for (int i = 0; i < w * 4; i++)
                raw.WriteByte(255);
        }
        MemoryStream z = new MemoryStream();
        using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            raw.WriteTo(zs);
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        byte[] ihdr = new byte[13];
        BigEndian(ihdr, 0, w);
        BigEndian(ihdr, 4, h);
        ihdr[8] = 8;
        ihdr[9] = 6;
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] head = new byte[8];
        BigEndian(head, 0, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head, 0, 8);
        s.Write(data, 0, data.Length);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8 + data.Length; i++)
        {
            crc ^= i < 8 ? head[i] : data[i - 8];
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        byte[] tail = new byte[4];
        BigEndian(tail, 0, (int)~crc);
        s.Write(tail, 0, 4);
    }

    static void BigEndian(byte[] b, int at, int v)
    {
        b[at] = (byte)(v >> 24);
        b[at + 1] = (byte)(v >> 16);
        b[at + 2] = (byte)(v >> 8);
        b[at + 3] = (byte)v;
    }
}
