using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// Another member, on another device: logs in over HTTP and listens on its own socket, so a test
/// sees what the others receive and can send what another player would.
/// </summary>
sealed class Peer : IDisposable
{
    static readonly HttpClient http = new HttpClient();
    readonly string url;
    readonly ClientWebSocket socket = new ClientWebSocket();
    public readonly ConcurrentQueue<JObject> received = new ConcurrentQueue<JObject>();
    public string token;

    public Peer(string url, string email, string password)
    {
        this.url = url;
        Post("/verifPwd.php", ("jeton", "REPLACE_WITH_API_TOKEN"), ("email", email), ("password", password));
        Post("/verifValidationCode.php", ("jeton", "REPLACE_WITH_API_TOKEN"), ("email", email), ("code", PlayerRun.MailedCode(email)), ("session", email));
        token = (string)JObject.Parse(Post("/api/v1/orb/getToken.php", ("session", email)))["access_token"];
        token = (string)JObject.Parse(Post("/api/v1/entity/connectToEntity.php", ("accessToken", token), ("id_entity", "1")))["access_token"];
        socket.Options.SetRequestHeader("accessToken", token);
        Task.Run(async () =>
        {
            await socket.ConnectAsync(new Uri("ws" + url.Substring(4)), CancellationToken.None);
            var buffer = new byte[1 << 16];
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) break;
                received.Enqueue(JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count)));
            }
        });
        SpinWait.SpinUntil(() => received.Any(m => (string)m["action"] == "new id"), 5000);
    }

    /// <summary>Posts a form to the API with this member's token; returns the answer's message.</summary>
    public string Api(string path, params (string, string)[] fields)
        => Post("/api" + path, fields.Append(("accessToken", token)).ToArray());

    /// <summary>Logs this member out, which revokes all of the member's tokens.</summary>
    public void LogOut() => Post("/disconnect.php", ("accessToken", token));

    string Post(string path, params (string, string)[] fields)
    {
        var form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
        string body = Task.Run(() => http.PostAsync(url + path, form).Result.Content.ReadAsStringAsync()).Result;
        return (string)JObject.Parse(body)["message"];
    }

    /// <summary>Organises a brainstorm on 2 January 2030 at 13:05 UTC that invites one member with a role.</summary>
    public JObject Organise(string name, int invited, int role)
        => JObject.Parse(Api("/v1/entity/brainstorms/create.php", ("name", name), ("brainstormDate", "2030-01-02 13:05"),
            ("idBrainstormBackground", "2"), ("participant", "[{\"idMb\":" + invited + ",\"idBrRl\":" + role + "}]"), ("imageID", " ")));

    public void Send(string action, string properties)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(new JObject { ["action"] = action, ["properties"] = properties }.ToString());
        Task.Run(() => socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None)).Wait();
    }

    /// <summary>The properties of the first message of that action received, parsed.</summary>
    public JToken Got(string action)
    {
        JObject message = received.FirstOrDefault(m => (string)m["action"] == action);
        string properties = (string)message?["properties"];
        return properties == null ? null : properties.TrimStart().StartsWith("{") || properties.TrimStart().StartsWith("[") ? JToken.Parse(properties) : properties;
    }

    public void Dispose() => socket.Abort();
}
