// Stand-in for the game's web service, a game's server that is not here: a plain stand-in that
// listens on 127.0.0.1 and answers the game's five calls from what it has been sent. It keeps
// users by DeviceId and purchases in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public sealed class GameService : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
    public readonly List<JsonObject> Purchases = new List<JsonObject>();

    /// <summary>The address to give the game as WEB_SERVICES_URL.</summary>
    public string Url { get; private set; }

    public static GameService Start(int port)
    {
        var service = new GameService();
        service.listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        service.listener.Start();
        service.Url = string.Format("http://127.0.0.1:{0}/AndroidService.svc", port);
        Task.Run(service.Serve);
        return service;
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var status = 200;
            string answer;
            try
            {
                var request = JsonNode.Parse(body).AsObject();
                lock (users) answer = Answer(context.Request.Url.Segments.Last(), request);
                if (answer == null) status = 404;
            }
            catch (Exception e)
            {
                status = 400;
                answer = e.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(answer ?? "Unknown call");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    private string Answer(string call, JsonObject request)
    {
        var deviceId = (string)request["DeviceId"] ?? (string)request["DeviceID"];
        JsonObject user;
        users.TryGetValue(deviceId ?? "", out user);
        switch (call)
        {
            case "AddUser":
                request["CreationDate"] = user != null ? user["CreationDate"].DeepClone() : DateTime.UtcNow;
                request["LastUpdate"] = DateTime.UtcNow;
                request["Connections"] = user != null ? (int)user["Connections"] + 1 : 1;
                users[deviceId] = request;
                return "{}";
            case "ExistUser":
                return new JsonObject { ["Exist"] = user != null }.ToJsonString();
            case "GetUser":
                return user == null ? "null" : user.ToJsonString();
            case "GetRanking":
                // With no users there is no ranking to give.
                if (users.Count == 0) return new JsonObject { ["UserPosition"] = 0, ["Items"] = null }.ToJsonString();
                var ordered = users.Values.OrderByDescending(u => (int)u["Points"]).ToList();
                var items = new JsonArray();
                for (var i = 0; i < ordered.Count && i < 10; i++)
                {
                    items.Add(new JsonObject { ["Position"] = i + 1, ["Name"] = (string)ordered[i]["Name"], ["Points"] = ordered[i]["Points"].ToString() });
                }
                return new JsonObject { ["UserPosition"] = user == null ? 0 : ordered.IndexOf(user) + 1, ["Items"] = items }.ToJsonString();
            case "SavePurchase":
                request["Id"] = Purchases.Count + 1;
                request["Date"] = DateTime.UtcNow;
                Purchases.Add(request);
                return "{}";
            default:
                return null;
        }
    }

    /// <summary>Forgets every user and purchase, for a test that starts from an empty service.</summary>
    public void Reset()
    {
        lock (users)
        {
            users.Clear();
            Purchases.Clear();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
