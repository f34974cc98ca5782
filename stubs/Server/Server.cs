// Stands in for the two servers the game calls, both served here over HTTP on 127.0.0.1:
// the apps server (LRServerApi: info messages, remote settings) and the game server (HTTPControllerScript:
// ads config, leaderboard, rename, more games and their images, banner view logs).
// Answers come from the JSON files in data/; scores, names and view logs are kept in memory.
// Run: dotnet run --project stubs/Server -- --port N   (tests: Server.Start(port, dataDir), disposed to stop)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public sealed class Server : IDisposable
{
    sealed class Player
    {
        public string Device, Name;
        public int Score;
    }

    // a blank 1x1 white PNG, the placeholder for every more-games image
    static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

    readonly HttpListener _listener = new HttpListener();
    readonly string _dataDir;
    // leaderboard players by mode id
    readonly Dictionary<string, List<Player>> _boards = new Dictionary<string, List<Player>>();

    /// <summary>"code id" of each banner view logged, in order.</summary>
    public readonly List<string> BannerViews = new List<string>();

    public string Url { get; }

    Server(int port, string dataDir)
    {
        _dataDir = dataDir;
        Url = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(Serve);
    }

    public static Server Start(int port, string dataDir)
    {
        return new Server(port, dataDir);
    }

    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--port");
        int port = i >= 0 ? int.Parse(args[i + 1]) : 8080;
        using (Server server = Start(port, Path.Combine(AppContext.BaseDirectory, "data")))
        {
            Console.WriteLine("Serving the apps server and the game server on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public void Dispose()
    {
        _listener.Close();
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            int status = 200;
            byte[] body;
            string type = "application/json";
            try
            {
                body = Answer(context.Request, ref status, ref type);
            }
            catch (Exception e)
            {
                status = 400;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + status);
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    byte[] Answer(HttpListenerRequest request, ref int status, ref string type)
    {
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
        string text;
        switch (path[0])
        {
            case "messages": // messages/app/{appId}?version=2&lang=en
            case "remote-settings": // remote-settings/id/{appId}?lang=en&ct=..&appvn=..
                JsonNode app = JsonNode.Parse(Data(path[0] + ".json"))[Uri.UnescapeDataString(path[2])];
                if (app == null)
                {
                    status = 404;
                    text = "{}";
                }
                else
                {
                    text = app.ToJsonString();
                }
                break;
            case "ads-config":
                text = Data("ads-config.json");
                break;
            case "more-games":
                text = Data("more-games.json").Replace("{server}", Url);
                break;
            case "images":
                type = "image/png";
                return BlankPng;
            case "submit-score":
                text = SubmitScore(form["mode"], form["device"], form["name"], int.Parse(form["score"]));
                break;
            case "change-name":
                text = ChangeName(form["mode"], form["device"], form["name"]);
                break;
            case "log-view-banner":
                BannerViews.Add(form["code"] + " " + form["id"]);
                text = "ok";
                break;
            default:
                status = 404;
                text = "not found";
                break;
        }
        return Encoding.UTF8.GetBytes(text);
    }

    string Data(string file)
    {
        return File.ReadAllText(Path.Combine(_dataDir, file));
    }

    Player Find(List<Player> board, string device)
    {
        Player player = board.Find(p => p.Device == device);
        if (player == null)
        {
            board.Add(player = new Player { Device = device, Name = string.Empty });
        }
        return player;
    }

    List<Player> Board(string mode)
    {
        List<Player> board;
        if (!_boards.TryGetValue(mode ?? string.Empty, out board))
        {
            _boards[mode ?? string.Empty] = board = new List<Player>();
        }
        return board;
    }

    // Keeps the player's best score and name, answers the top ten (the caller's own row, flagged "me",
    // takes the tenth place when it ranks lower) as [{"data":[...]}] and a newline.
    string SubmitScore(string mode, string device, string name, int score)
    {
        List<Player> board = Board(mode);
        Player me = Find(board, device);
        me.Name = name;
        me.Score = Math.Max(me.Score, score);

        List<Player> ranked = board.OrderByDescending(p => p.Score).ToList();
        List<Player> rows = ranked.Take(10).ToList();
        if (!rows.Contains(me))
        {
            rows[9] = me;
        }
        string json = JsonSerializer.Serialize(new
        {
            data = rows.Select(p => new { stt = ranked.IndexOf(p) + 1, name = p.Name, score = p.Score, me = p == me })
        });
        return "[" + json + "]\n";
    }

    // An empty name, or one another player of this mode already has, fails.
    string ChangeName(string mode, string device, string name)
    {
        List<Player> board = Board(mode);
        if (string.IsNullOrWhiteSpace(name)
            || board.Exists(p => p.Device != device && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
        {
            return "fail";
        }
        Find(board, device).Name = name;
        return "success";
    }
}
