// STAND-IN for the ATLAS licensing and AI server, which cannot be had here. It is not that server:
// it parses each request the way ATLAS Clear sends it and refuses every licence and every AI chat,
// as the real server does for a key it does not know. It never grants a licence or AI credits.
//
//   AtlasServer.exe [prefix]          (default http://127.0.0.1:8787/)
//   then start ATLAS Clear with ATLAS_API_URL set to the same address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace AtlasServer
{
    public static class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8787/";
            Start(prefix);
            Console.WriteLine("ATLAS server stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        // Serves prefix on a background thread until the returned listener is stopped.
        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Serve(listener.GetContext()); } catch { }
                }
            }) { IsBackground = true, Name = "ATLAS server stand-in" }.Start();
            return listener;
        }

        static void Serve(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var answer = Answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body);
            byte[] buf = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(answer ?? Error("no such endpoint")));
            ctx.Response.StatusCode = answer == null ? 404 : 200;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = buf.Length;
            ctx.Response.OutputStream.Write(buf, 0, buf.Length);
            ctx.Response.Close();
        }

        // The JSON answer to one request; null for an unknown endpoint.
        static Dictionary<string, object> Answer(string method, string path, string body)
        {
            if (path != "/api/license/validate" && path != "/api/ai/chat") return null;
            Dictionary<string, object> req = null;
            try { req = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(body); } catch { }
            if (method != "POST" || req == null) return Error("expected a JSON POST");

            if (path == "/api/ai/chat")
                return Field(req, "message") == "" ? Error("message is required")
                     : Error("license key is not licensed for ATLAS AI");

            string machine = Field(req, "machine_id");
            if (Field(req, "license_key") == "" || machine == "") return Error("license_key and machine_id are required");
            var refused = Error("license key is not registered for machine " + machine);
            refused["valid"] = false;
            refused["status"] = "invalid";
            refused["machineAllowed"] = false;
            return refused;
        }

        static string Field(Dictionary<string, object> req, string name)
        {
            object v;
            return req.TryGetValue(name, out v) && v != null ? Convert.ToString(v).Trim() : "";
        }

        static Dictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { { "error", message } };
        }
    }
}
