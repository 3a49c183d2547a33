// Stand-in for the product's server: starts the HTTP API, the photo service and the WebSocket on
// 127.0.0.1. Usage: dotnet run --project stubs/Server -- [port] [--token-life seconds]
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class ServerProgram
    {
        /// <summary>A blank placeholder image, the same for every photo.</summary>
        static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=");

        public static void Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out int p) ? p : 8020;
            int life = Array.IndexOf(args, "--token-life") is int i && i >= 0 ? int.Parse(args[i + 1]) : 3600;
            WebApplication app = Start(port, TimeSpan.FromSeconds(life));
            Console.WriteLine("Server stand-in on " + app.Urls.First() + " (WebSocket at the same address; photos under /unsplash)");
            app.WaitForShutdown();
        }

        /// <summary>Starts the server; port 0 takes a free one (see the returned app's Urls).</summary>
        public static WebApplication Start(int port, TimeSpan tokenLife)
        {
            var store = new Store(System.IO.Path.Combine(AppContext.BaseDirectory, "seed.json"), tokenLife);
            var api = new Api(store);
            var sockets = new Sockets(store);
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            app.UseWebSockets();
            app.Map("/{**path}", async context =>
            {
                HttpRequest request = context.Request;
                if (context.WebSockets.IsWebSocketRequest)
                {
                    await sockets.Run(await context.WebSockets.AcceptWebSocketAsync(), request.Headers["accessToken"]);
                }
                else if (request.Path.StartsWithSegments("/unsplash"))
                {
                    await Photos(context, store);
                }
                else if (request.HasFormContentType)
                {
                    var (success, message) = api.Handle(request.Path, await request.ReadFormAsync());
                    context.Response.ContentType = "application/json";
                    await context.Response.WriteAsync(new JObject { ["success"] = success, ["message"] = message }.ToString());
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            });
            app.Start();
            return app;
        }

        /// <summary>The photo service: /photos/random?count=N, /photos/{id}, and /images/{id}.png.</summary>
        static async Task Photos(HttpContext context, Store store)
        {
            string path = context.Request.Path.Value.Substring("/unsplash".Length);
            string host = "http://" + context.Request.Host;
            JObject Photo(string id)
            {
                string image = host + "/unsplash/images/" + id + ".png";
                // Every size under urls points at the same local blank image, whereas Unsplash
                // gives a differently sized image for each key.
                return new JObject { ["id"] = id, ["urls"] = new JObject { ["raw"] = image, ["full"] = image, ["regular"] = image, ["small"] = image, ["thumb"] = image } };
            }
            if (path.StartsWith("/images/"))
            {
                context.Response.ContentType = "image/png";
                await context.Response.Body.WriteAsync(blankPng);
                return;
            }
            context.Response.ContentType = "application/json";
            if (path == "/photos/random")
            {
                int count = int.TryParse(context.Request.Query["count"], out int c) ? c : 1;
                // Unlike Unsplash, which picks random photos, this takes the store's first count
                // ids in order, and it answers with an array even when no count is sent, where
                // Unsplash then gives a single photo object.
                await context.Response.WriteAsync(new JArray(store.photos.Take(count).Select(Photo)).ToString());
            }
            else if (path.StartsWith("/photos/") && store.photos.Contains(path.Substring("/photos/".Length)))
            {
                await context.Response.WriteAsync(Photo(path.Substring("/photos/".Length)).ToString());
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }
    }
}
