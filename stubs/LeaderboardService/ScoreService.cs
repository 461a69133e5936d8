/*
 * Stand-in for the Mogade leaderboard service, which can't be had here: a small HTTP server that
 * keeps every board's scores in memory and answers the three calls of the game's Mogade.Driver.
 *   GET  /ranks?lid=&username=&userkey=           the user's rank on the board in each scope
 *   GET  /scores?lid=&scope=&page=&records=       a page of the best score of each user, by points
 *   POST /scores  lid, username, userkey, points, data   saves a score, answers its ranks and highs
 * Ranks and highs are JSON objects keyed by scope: "1" daily, "2" weekly, "3" overall, "4"
 * yesterday. A bad request is answered with status 400 or 404 and {"error": "..."}.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace LeaderboardService
{
    public class ScoreService
    {
        private class Entry
        {
            public string UserName;
            public string UserKey;
            public int Points;
            public string Data;
            public DateTime Dated;
        }

        private static readonly int[] SCOPES = { 1, 2, 3, 4 };

        private readonly Dictionary<string, List<Entry>> m_boards = new Dictionary<string, List<Entry>>();
        private readonly HttpListener m_listener = new HttpListener();

        public void Start(string i_sPrefix)
        {
            m_listener.Prefixes.Add(i_sPrefix.EndsWith("/") ? i_sPrefix : i_sPrefix + "/");
            m_listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext i_context)
        {
            int status = 200;
            object reply;
            NameValueCollection parameters = i_context.Request.QueryString;
            if (i_context.Request.HttpMethod == "POST")
            {
                using (StreamReader reader = new StreamReader(i_context.Request.InputStream))
                    parameters = HttpUtility.ParseQueryString(reader.ReadToEnd());
            }

            string route = i_context.Request.HttpMethod + " " + i_context.Request.Url.AbsolutePath.TrimEnd('/');
            string board = parameters["lid"];
            lock (m_boards)
            {
                if (route != "GET /ranks" && route != "GET /scores" && route != "POST /scores")
                {
                    status = 404;
                    reply = Error("no such call: " + route);
                }
                else if (string.IsNullOrEmpty(board))
                {
                    status = 400;
                    reply = Error("lid is required");
                }
                else if (route == "GET /ranks")
                {
                    reply = Ranks(board, parameters["username"], parameters["userkey"]);
                }
                else if (route == "GET /scores")
                {
                    int scope = ParseInt(parameters["scope"], 3);
                    int page = Math.Max(1, ParseInt(parameters["page"], 1));
                    int records = Math.Clamp(ParseInt(parameters["records"], 10), 1, 100);
                    reply = new Dictionary<string, object>
                    {
                        { "page", page },
                        { "scores", Best(board, scope).Skip((page - 1) * records).Take(records).Select(e => new Dictionary<string, object>
                            { { "username", e.UserName }, { "points", e.Points }, { "data", e.Data }, { "dated", e.Dated } }).ToList() }
                    };
                }
                else if (!int.TryParse(parameters["points"], out int points) || string.IsNullOrEmpty(parameters["username"]))
                {
                    status = 400;
                    reply = Error("username and integer points are required");
                }
                else
                {
                    reply = Save(board, new Entry { UserName = parameters["username"], UserKey = parameters["userkey"] ?? "", Points = points, Data = parameters["data"] ?? "", Dated = DateTime.Now });
                }
            }

            byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
            i_context.Response.StatusCode = status;
            i_context.Response.ContentType = "application/json";
            // No idle connection is left open: closing the listener would answer it with an empty 200.
            i_context.Response.KeepAlive = false;
            i_context.Response.OutputStream.Write(body, 0, body.Length);
            i_context.Response.Close();
        }

        private static Dictionary<string, string> Error(string i_sMessage)
        {
            return new Dictionary<string, string> { { "error", i_sMessage } };
        }

        private static int ParseInt(string i_sValue, int i_iDefault)
        {
            return int.TryParse(i_sValue, out int value) ? value : i_iDefault;
        }

        private static bool InScope(Entry i_entry, int i_iScope)
        {
            DateTime today = DateTime.Today;
            switch (i_iScope)
            {
                case 1: return i_entry.Dated >= today;
                case 2: return i_entry.Dated >= today.AddDays(-7);
                case 4: return i_entry.Dated >= today.AddDays(-1) && i_entry.Dated < today;
                default: return true;
            }
        }

        /// <summary>
        /// The best score of each user in the scope, highest first; the earlier of two equal scores
        /// ranks first.
        /// </summary>
        private List<Entry> Best(string i_sBoard, int i_iScope)
        {
            if (!m_boards.TryGetValue(i_sBoard, out List<Entry> entries))
                return new List<Entry>();
            return entries.Where(e => InScope(e, i_iScope))
                          .GroupBy(e => e.UserName + "\n" + e.UserKey)
                          .Select(g => g.OrderByDescending(e => e.Points).ThenBy(e => e.Dated).First())
                          .OrderByDescending(e => e.Points).ThenBy(e => e.Dated)
                          .ToList();
        }

        /// <summary>
        /// 1 for the best; 0 when the user has no score in that scope.
        /// </summary>
        private Dictionary<string, int> Ranks(string i_sBoard, string i_sUserName, string i_sUserKey)
        {
            return SCOPES.ToDictionary(s => s.ToString(), s => Best(i_sBoard, s).FindIndex(e => e.UserName == i_sUserName && e.UserKey == (i_sUserKey ?? "")) + 1);
        }

        private Dictionary<string, object> Save(string i_sBoard, Entry i_entry)
        {
            if (!m_boards.TryGetValue(i_sBoard, out List<Entry> entries))
                m_boards[i_sBoard] = entries = new List<Entry>();
            Dictionary<string, bool> highs = SCOPES.Take(3).ToDictionary(s => s.ToString(), s => !entries.Any(e =>
                e.UserName == i_entry.UserName && e.UserKey == i_entry.UserKey && InScope(e, s) && e.Points >= i_entry.Points));
            entries.Add(i_entry);
            return new Dictionary<string, object> { { "ranks", Ranks(i_sBoard, i_entry.UserName, i_entry.UserKey) }, { "highs", highs } };
        }
    }
}
