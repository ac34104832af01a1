// Stand-in for every web host the project names: the map hot-update host (map.example: data files,
// their md5 list and update time, language files), the icon/picture hosts, the online ping
// (au.map.example), Gitee (OAuth token, user, gists, the Date header of 404.html) and the tracker
// download host. One HttpListener on 127.0.0.1; a request for https://<host>/<path> arrives as
// /<host>/<path> (the engine stand-in rewrites URLs so). Data: stubs/Servers/data/README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// Start loads the data folder: the public_new files through Scan, accounts.json, and the saved
    /// gists when GistsFile is set. For port 0 it takes a free loopback port from a short-lived
    /// TcpListener, then runs a background Loop that hands each request to the thread pool. Handle
    /// splits off the first path segment as the host and reads the body and query. It calls Route
    /// while holding gate, so the file table, tokens and gists change for one request at a time,
    /// and any exception there becomes a 500 JSON message. Route checks errors.json before
    /// dispatching by host. Replies go out in one write, or, for the tracker host's dll files, in
    /// parts of about a twentieth with a Pause after each. Gitee API calls other than the token
    /// request need a token from Token and act as the account it maps to; each gist change is
    /// written back when GistsFile is set. Program runs one server, on port 5080 unless --port
    /// gives another, and sleeps forever.
    /// </summary>
    public class LocalServer
    {
        /// <summary>Folder holding public_new/, Language/, tracker/ and accounts.json.</summary>
        public string DataDir;
        HttpListener listener;
        readonly object gate = new object();
        Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        string time;
        DateTime scanned;
        JArray accounts = new JArray();
        readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();
        readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        readonly Dictionary<string, JObject> gists = new Dictionary<string, JObject>();
        /// <summary>File that keeps the gists from one start to the next (null: memory only).</summary>
        public string GistsFile;

        public LocalServer(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
        }

        /// <summary>Loads the data folder and listens; port 0 picks a free port. Returns the port.</summary>
        public int Start(int port = 0)
        {
            time = "0";
            Scan();
            string acc = Path.Combine(DataDir, "accounts.json");
            accounts = File.Exists(acc) ? JArray.Parse(File.ReadAllText(acc)) : new JArray();
            if (GistsFile != null && File.Exists(GistsFile))
                foreach (var g in JObject.Parse(File.ReadAllText(GistsFile)).Properties())
                    gists[g.Name] = (JObject)g.Value;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            return port;
        }

        public void Stop()
        {
            listener?.Close();
        }

        /// <summary>Replaces (or adds) a served data file of public_new/; the update time changes with it.</summary>
        public void SetFile(string name, string content)
        {
            lock (gate)
            {
                files[name] = Encoding.UTF8.GetBytes(content);
                time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
        }

        /// <summary>Reads the files of public_new/ written since the last look (all of them at start); the newest
        /// write time is the update time. Called at start and at each request for the update time, so a file
        /// changed on disk while the server runs is served anew.</summary>
        void Scan()
        {
            string dir = Path.Combine(DataDir, "public_new");
            if (!Directory.Exists(dir))
                return;
            DateTime since = scanned;
            foreach (string file in Directory.GetFiles(dir))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                if (written <= since)
                    continue;
                files[Path.GetFileName(file)] = File.ReadAllBytes(file);
                if (written > scanned)
                    scanned = written;
            }
            if (scanned > since)
                time = scanned.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        class Reply
        {
            public int Status = 200;
            public byte[] Body = new byte[0];
            public string Type = "application/json; charset=utf-8";
            public int Pause; // ms between the 20 parts of a slowly sent body
        }

        void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
                int slash = path.IndexOf('/');
                string host = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? "" : path.Substring(slash + 1);
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var query = Form(ctx.Request.Url.Query.TrimStart('?'));
                lock (gate)
                    reply = Route(host, rest, query, ctx.Request.HttpMethod, body);
            }
            catch (Exception e)
            {
                reply = Json(new JObject { ["message"] = e.Message }, 500);
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.Type;
                ctx.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
                ctx.Response.ContentLength64 = reply.Body.Length;
                for (int at = 0, part = reply.Pause > 0 ? reply.Body.Length / 20 + 1 : reply.Body.Length; at < reply.Body.Length; at += part)
                {
                    ctx.Response.OutputStream.Write(reply.Body, at, Math.Min(part, reply.Body.Length - at));
                    ctx.Response.OutputStream.Flush();
                    Thread.Sleep(reply.Pause);
                }
                ctx.Response.Close();
            }
            catch { }
        }

        Reply Route(string host, string path, Dictionary<string, string> query, string method, string body)
        {
            // errors.json in the data folder, {"<host>/<path>": <status>}, makes a path answer that HTTP status;
            // read at each request, so it can be written and removed while the server runs.
            string errors = Path.Combine(DataDir, "errors.json");
            if (File.Exists(errors) && JObject.Parse(File.ReadAllText(errors))[host + "/" + path] is JToken status)
                return Json(new JObject { ["message"] = "error " + status }, (int)status);
            switch (host)
            {
                case "map.example":
                    return path.StartsWith("HotUpdate/") ? HotUpdate(path.Substring("HotUpdate/".Length)) : NotFound();
                case "au.map.example":
                    return path == "client/online" ? Text("ok", "text/plain") : NotFound();
                case "assets.map.example":
                case "assets.map-host.example":
                case "poimap.example":
                    return Image(path);
                case "gitee.com":
                    return Gitee(path, query, method, body);
                case "download.api.tracker.example":
                    string file = Path.Combine(DataDir, "tracker", path == "cvAutoTrack/list" ? "list.json" : ListedVersion(path) ? "CVAUTOTRACK.dll" : path);
                    return File.Exists(file) ? new Reply { Body = File.ReadAllBytes(file), Type = path.EndsWith(".json") || path == "cvAutoTrack/list" ? "application/json" : "application/octet-stream", Pause = file.EndsWith(".dll") ? 100 : 0 } : NotFound();
            }
            return NotFound();
        }

        // cvAutoTrack/<version>/CVAUTOTRACK.dll of a version in tracker/list.json: the built stand-in library
        bool ListedVersion(string path)
        {
            string[] p = path.Split('/');
            return p.Length == 3 && p[0] == "cvAutoTrack" && p[2] == "CVAUTOTRACK.dll"
                && JArray.Parse(File.ReadAllText(Path.Combine(DataDir, "tracker", "list.json"))).Any(v => (string)v["version"] == p[1]);
        }

        // ---- map.example/HotUpdate ----
        Reply HotUpdate(string path)
        {
            if (path == "update_time_new.json")
            {
                Scan();
                return Json(new JObject { ["time"] = time });
            }
            if (path == "file_md5_new.json")
                return Json(JObject.FromObject(files.ToDictionary(f => f.Key, f => Md5(f.Value))));
            if (path.StartsWith("public_new/") && files.TryGetValue(path.Substring("public_new/".Length), out byte[] data))
                return new Reply { Body = data };
            if (path == "Language/manifest.json")
                return Json(Manifest());
            string lang = Path.Combine(DataDir, path);
            if (path.StartsWith("Language/") && File.Exists(lang))
                return new Reply { Body = File.ReadAllBytes(lang) };
            return NotFound();
        }

        // Language/manifest.json lists langName and langCode; md5Hash and summary are computed from
        // the tables. The zh-CN table holds every source string, so it is the total.
        JArray Manifest()
        {
            string dir = Path.Combine(DataDir, "Language");
            var list = JArray.Parse(File.ReadAllText(Path.Combine(dir, "manifest.json")));
            var source = Table(File.ReadAllBytes(Path.Combine(dir, "zh-CN.json")));
            foreach (JObject lang in list)
            {
                byte[] bytes = File.ReadAllBytes(Path.Combine(dir, lang["langCode"] + ".json"));
                var table = Table(bytes);
                int done = source.Keys.Count(k => table.TryGetValue(k, out string v) && !string.IsNullOrEmpty(v));
                lang["md5Hash"] = Md5(bytes);
                lang["summary"] = new JObject
                {
                    ["countTotal"] = source.Count,
                    ["countTranslated"] = done,
                    ["ratioTranslated"] = source.Count == 0 ? 0 : Math.Round(100.0 * done / source.Count, 2)
                };
            }
            return list;
        }

        static Dictionary<string, string> Table(byte[] bytes)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(bytes));
        }

        // ---- gitee.com ----
        Reply Gitee(string path, Dictionary<string, string> query, string method, string body)
        {
            if (path == "404.html")
                return Text("<html><body>404</body></html>", "text/html; charset=utf-8");
            if (path.StartsWith("assets/"))
                return Image(path);
            if (path == "oauth/token" && method == "POST")
            {
                foreach (var p in Form(body))
                    query[p.Key] = p.Value;
                return Token(query);
            }
            JObject json = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            string token = query.GetValueOrDefault("access_token") ?? (string)json["access_token"];
            if (token == null || !accessTokens.TryGetValue(token, out string login))
                return Json(new JObject { ["message"] = "401 Unauthorized: Access token does not exist" }, 401);
            JObject account = accounts.OfType<JObject>().First(a => (string)a["login"] == login);
            if (path == "api/v5/user" && method == "GET")
                return Json(User(account));
            if (path == "api/v5/gists" || path.StartsWith("api/v5/gists/"))
                return Gists(path.Substring("api/v5/gists".Length).Trim('/'), query, method, json, account);
            return NotFound();
        }

        Reply Token(Dictionary<string, string> p)
        {
            string login = null;
            if (p.GetValueOrDefault("grant_type") == "password")
                login = (string)accounts.FirstOrDefault(a => (string)a["login"] == p.GetValueOrDefault("username")
                    && (string)a["password"] == p.GetValueOrDefault("password"))?["login"];
            else if (p.GetValueOrDefault("grant_type") == "refresh_token")
                refreshTokens.TryGetValue(p.GetValueOrDefault("refresh_token") ?? "", out login);
            if (login == null)
                return Json(new JObject
                {
                    ["error"] = "invalid_grant",
                    ["error_description"] = "The provided authorization grant is invalid, expired, revoked, does not match the redirection URI used in the authorization request, or was issued to another client."
                }, 401);
            string access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
            // Tokens stay in these tables until the server stops and never expire here, though the
            // reply gives expires_in as 86400; Gitee ends an access token after that many seconds.
            accessTokens[access] = login;
            refreshTokens[refresh] = login;
            return Json(new JObject
            {
                ["access_token"] = access,
                ["token_type"] = "bearer",
                ["expires_in"] = 86400,
                ["refresh_token"] = refresh,
                ["scope"] = "user_info issues gists",
                ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });
        }

        static JObject User(JObject account)
        {
            return new JObject
            {
                ["id"] = account["id"],
                ["login"] = account["login"],
                ["name"] = account["name"],
                ["avatar_url"] = account["avatar_url"] ?? "https://gitee.com/assets/no_portrait.png"
            };
        }

        Reply Gists(string id, Dictionary<string, string> query, string method, JObject body, JObject account)
        {
            string now = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            if (id == "" && method == "GET")
                return Json(new JArray(gists.Values.Where(g => (string)g["owner"]["login"] == (string)account["login"])));
            if (id == "" && method == "POST")
            {
                var gist = new JObject
                {
                    ["id"] = Guid.NewGuid().ToString("N").Substring(0, 26),
                    ["description"] = body["description"] ?? "",
                    ["public"] = false,
                    ["owner"] = User(account),
                    ["files"] = new JObject(),
                    ["created_at"] = now,
                    ["updated_at"] = now
                };
                SetGistFiles(gist, body["files"] as JObject);
                gists[(string)gist["id"]] = gist;
                KeepGists();
                return Json(gist, 201);
            }
            if (!gists.TryGetValue(id, out JObject g2) || (string)g2["owner"]["login"] != (string)account["login"])
                return NotFound();
            switch (method)
            {
                case "GET":
                    return Json(g2);
                case "PATCH":
                    SetGistFiles(g2, body["files"] as JObject);
                    string description = query.GetValueOrDefault("description") ?? (string)body["description"];
                    if (description != null)
                        g2["description"] = description;
                    g2["updated_at"] = now;
                    KeepGists();
                    return Json(g2);
                case "DELETE":
                    gists.Remove(id);
                    KeepGists();
                    return new Reply { Status = 204 };
            }
            return NotFound();
        }

        void KeepGists()
        {
            if (GistsFile != null)
                File.WriteAllText(GistsFile, JObject.FromObject(gists).ToString());
        }

        static void SetGistFiles(JObject gist, JObject files)
        {
            if (files == null)
                return;
            foreach (var f in files.Properties())
            {
                string content = (string)f.Value["content"] ?? "";
                gist["files"][f.Name] = new JObject
                {
                    ["filename"] = f.Name,
                    ["type"] = "text/plain",
                    ["size"] = Encoding.UTF8.GetByteCount(content),
                    ["content"] = content
                };
            }
        }

        // ---- helpers ----
        static Dictionary<string, string> Form(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                d[Uri.UnescapeDataString(key.Replace('+', ' '))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return d;
        }

        static Reply Json(JToken o, int status = 200)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(o.ToString(Formatting.None)) };
        }

        static Reply Text(string s, string type)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(s), Type = type };
        }

        static Reply NotFound()
        {
            return Json(new JObject { ["message"] = "Not Found" }, 404);
        }

        static string Md5(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        /// <summary>
        /// Every path gets the same blank picture, JPEG for .jpg or .jpeg and PNG otherwise,
        /// whether or not such a file exists; the real hosts answer a missing picture with an error
        /// status instead.
        /// </summary>
        static Reply Image(string path)
        {
            bool jpg = path.EndsWith(".jpg") || path.EndsWith(".jpeg");
            return new Reply { Body = jpg ? Jpeg : Png, Type = jpg ? "image/jpeg" : "image/png" };
        }

        // A blank 32x32 grey PNG: IHDR, one zlib IDAT of filter-0 rows, IEND.
        static readonly byte[] Png = MakePng(32);

        static byte[] MakePng(int size)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < size; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < size; x++)
                        z.Write(new byte[] { 128, 128, 128, 255 });
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(size).Concat(BigEndian(size)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in td)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(td);
            s.Write(BigEndian((int)~crc));
        }

        static byte[] BigEndian(int v)
        {
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        // A blank 8x8 grey baseline JPEG: one grey component, all-one quantisation, one-code Huffman
        // tables (DC difference 0, AC end-of-block), so the single block is the bits "00" padded with ones.
        static readonly byte[] Jpeg = MakeJpeg();

        static byte[] MakeJpeg()
        {
            var j = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00 };
            j.AddRange(Enumerable.Repeat((byte)1, 64));
            j.AddRange(new byte[] { 0xFF, 0xC0, 0x00, 0x0B, 8, 0x00, 0x08, 0x00, 0x08, 1, 1, 0x11, 0 });
            foreach (byte table in new byte[] { 0x00, 0x10 })
            {
                j.AddRange(new byte[] { 0xFF, 0xC4, 0x00, 0x14, table, 1 });
                j.AddRange(new byte[15]);
                j.Add(0);
            }
            j.AddRange(new byte[] { 0xFF, 0xDA, 0x00, 0x08, 1, 1, 0x00, 0, 63, 0, 0x3F, 0xFF, 0xD9 });
            return j.ToArray();
        }
    }

    public static class Program
    {
        // Servers [--port N] [--data DIR]
        public static void Main(string[] args)
        {
            int port = 5080;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            port = new LocalServer(data).Start(port);
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
