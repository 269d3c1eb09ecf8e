// Stand-in for the dreamlo leaderboard web service, not the service itself: a small server with the
// boards in memory. "GET /lb/PRIVATE/add/NAME/SCORE" adds (one entry a name, the higher score kept),
// "GET /lb/PUBLIC/json" lists a board, highest score first. The game keeps its dreamlo.com URLs and
// reaches it through http_proxy=http://127.0.0.1:PORT.
// Usage: Dreamlo PORT PRIVATE_CODE=PUBLIC_CODE...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class DreamloServer
{
    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args.Skip(1));
        Console.WriteLine($"Leaderboards listening on port {args[0]}");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary> Serves in the background until the listener is stopped. </summary>
    public static HttpListener Start(int port, IEnumerable<string> codePairs)
    {
        var publicCodes = codePairs.Select(pair => pair.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]);
        var boards = publicCodes.Values.Distinct().ToDictionary(code => code, code => new Dictionary<string, (int Score, string Date)>());
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://*:{port}/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening) Answer(await listener.GetContextAsync(), publicCodes, boards);
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, Dictionary<string, string> publicCodes, Dictionary<string, Dictionary<string, (int Score, string Date)>> boards)
    {
        // "", "lb", code, "add", name, score  or  "", "lb", code, "json"
        var path = context.Request.Url.AbsolutePath.Split('/').Select(Uri.UnescapeDataString).ToArray();
        string answer = null;
        lock (boards)
        {
            if (path.Length == 6 && path[1] == "lb" && path[3] == "add" && publicCodes.TryGetValue(path[2], out var code) && int.TryParse(path[5], out var score))
            {
                var board = boards[code];
                if (!board.TryGetValue(path[4], out var entry) || entry.Score < score) board[path[4]] = (score, DateTime.Now.ToString("M/d/yyyy h:mm:ss tt"));
                answer = "OK";
            }
            else if (path.Length == 4 && path[1] == "lb" && path[3] == "json" && boards.TryGetValue(path[2], out var board))
            {
                answer = Json(board);
            }
        }
        context.Response.StatusCode = answer == null ? 404 : 200;
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer ?? "Not found"));
        context.Response.Close();
    }

    /// <summary> One entry is sent as an object, none as a null leaderboard. </summary>
    static string Json(Dictionary<string, (int Score, string Date)> board)
    {
        var entries = board.OrderByDescending(e => e.Value.Score)
            .Select(e => new { name = e.Key, score = e.Value.Score.ToString(), seconds = "0", text = string.Empty, date = e.Value.Date }).ToList();
        object entry = entries.Count == 1 ? entries[0] : entries;
        return JsonSerializer.Serialize(new { dreamlo = new { leaderboard = entries.Count == 0 ? null : new { entry } } });
    }
}
