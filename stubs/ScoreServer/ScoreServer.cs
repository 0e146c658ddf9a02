// Small working replacement for the game's three online addresses, which can't be had here: the
// score document (/document/export, its text as it is), the web script that appends to it
// (/macros/s/<id>/dev?txt=X appends X, or empties the text when X is "clear") and the version
// file (/version.txt). Serves on 127.0.0.1:PORT.
//   dotnet run --project stubs/ScoreServer -- PORT VERSION
using System;
using System.Net;
using System.Text;

public static class ScoreServer
{
    public static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
        listener.Start();
        Console.WriteLine("score server on 127.0.0.1:" + args[0] + ", version " + args[1]);
        string document = "";
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string path = context.Request.Url.AbsolutePath;
            string reply;
            if (path == "/version.txt")
            {
                reply = args[1];
            }
            else if (path.StartsWith("/macros/s/") && path.EndsWith("/dev"))
            {
                string txt = context.Request.QueryString["txt"] ?? "";
                document = txt == "clear" ? "" : document + txt;
                reply = "ok";
            }
            else if (path == "/document/export")
            {
                reply = document;
            }
            else
            {
                context.Response.StatusCode = 404;
                reply = "not found";
            }
            Console.WriteLine(context.Request.Url.PathAndQuery + " -> " + reply);
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
