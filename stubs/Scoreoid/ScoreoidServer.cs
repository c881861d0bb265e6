// Stand-in for the Scoreoid score service (a game's server): an HTTP server on 127.0.0.1 that
// answers getScores and createScore as the game sends them (form fields game_id and s, s being
// the encrypted query), keeps the scores in memory and answers with encrypted JSON. The game's
// cipher is handed in by whoever starts it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Scoreoid
{
    public class ScoreoidServer
    {
        class Score
        {
            public string username, platform, data, difficulty, created;
            public int score;
        }

        readonly Func<string, string> encrypt, decrypt;
        /// <summary>
        /// Scores live only in memory and are lost when the process ends, where Scoreoid keeps
        /// them.
        /// </summary>
        readonly List<Score> scores = new List<Score>();
        readonly HttpListener listener = new HttpListener();
        public int Port { get; private set; }
        /// <summary>The address the game's URL setting points at, ending in "/api/".</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/api/"; } }

        public ScoreoidServer(Func<string, string> encrypt, Func<string, string> decrypt)
        {
            this.encrypt = encrypt;
            this.decrypt = decrypt;
        }

        /// <summary>Listens on a free port of 127.0.0.1.</summary>
        public void Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() { listener.Close(); }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                int status = 200;
                string body;
                try { body = Answer(context.Request); }
                catch (Exception e) { status = 400; body = "{\"error\":\"" + e.Message.Replace("\"", "'") + "\"}"; }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Answer(HttpListenerRequest request)
        {
            string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            NameValueCollection fields = HttpUtility.ParseQueryString(form);
            if (string.IsNullOrEmpty(fields["game_id"]) || fields["s"] == null) throw new ArgumentException("game_id and s are required");
            NameValueCollection query = ParseQuery(decrypt(fields["s"]));
            string path = request.Url.AbsolutePath;
            if (path.EndsWith("/createScore")) return encrypt(Create(query));
            if (path.EndsWith("/getScores")) return encrypt(Get(query));
            throw new ArgumentException("unknown method " + path);
        }

        // The query is split on & and =, and each value unescaped, as the game escapes the name.
        static NameValueCollection ParseQuery(string query)
        {
            NameValueCollection values = new NameValueCollection();
            foreach (string pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) values[pair.Substring(0, eq)] = HttpUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return values;
        }

        string Create(NameValueCollection q)
        {
            Score s = new Score
            {
                username = q["username"], platform = q["platform"] ?? string.Empty, data = q["data"], difficulty = q["difficulty"],
                score = int.Parse(q["score"], CultureInfo.InvariantCulture),
                created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            };
            lock (scores) scores.Add(s);
            return "{\"success\":[\"The score has been saved\"]}";
        }

        /// <summary>Highest score first; limit=START,COUNT with START counting from 1.</summary>
        string Get(NameValueCollection q)
        {
            string[] limit = (q["limit"] ?? "1,10").Split(',');
            int start = Math.Max(1, int.Parse(limit[0], CultureInfo.InvariantCulture)), count = int.Parse(limit[1], CultureInfo.InvariantCulture);
            List<object> rows;
            lock (scores)
            {
                rows = scores.Where(s => q["platform"] == null || s.platform == q["platform"])
                    .OrderByDescending(s => s.score).Skip(start - 1).Take(count)
                    .Select(s => (object)new Dictionary<string, object>
                    {
                        { "Player", new Dictionary<string, string> { { "username", s.username } } },
                        { "Score", new Dictionary<string, string> { { "score", s.score.ToString(CultureInfo.InvariantCulture) }, { "data", s.data }, { "difficulty", s.difficulty }, { "created", s.created } } }
                    }).ToList();
            }
            return JsonSerializer.Serialize(rows);
        }
    }
}
