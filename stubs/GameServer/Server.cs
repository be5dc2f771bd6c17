// Stand-in for the game's server (not the real one): an HttpListener on 127.0.0.1 that keeps users
// in memory and answers each call of the client's protocol from the request and that state, serves
// the static game data of a data file, answers the geo-IP look-up, the bundle downloads and the idle
// game's save downloads (saves/USER), and keeps a clock that runs at least as fast as the game clock
// its client's requests carry (X-StandIn-Clock); it refuses calls from a client older than its
// minimum version. Given a state file, it keeps its users and its clock there: it loads them at its
// start and saves them after each call.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Thread _thread;
        readonly object _lock = new object();
        readonly string _stateFile;
        double _clockOffset;

        /// <summary>How far the server's clock was ahead of the game clock of the last request.</summary>
        double _lead;

        internal readonly GameData data;
        internal readonly Users users = new Users();

        public int Port { get; }

        /// <summary>The oldest version of the client that the server takes (STANDIN_MIN_CLIENT_VERSION; none when unset).</summary>
        public string MinClientVersion { get; set; } = Environment.GetEnvironmentVariable("STANDIN_MIN_CLIENT_VERSION");

        public string Url => "http://127.0.0.1:" + Port + "/";

        /// <summary>The server's unix time: real time plus how far the game clocks of its requests ran ahead of it.</summary>
        internal int Now => (int)Clock;

        /// <summary>The server's unix time with its fraction of a second, as the answers give it.</summary>
        internal double Clock => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + _clockOffset;

        Server(int port, string dataFile, string stateFile)
        {
            Port = port;
            data = new GameData(dataFile);
            _stateFile = stateFile;
            if (File.Exists(stateFile))
            {
                JObject state = JObject.Parse(File.ReadAllText(stateFile));
                _clockOffset = state.Value<double>("clockOffset");
                JsonConvert.PopulateObject(state["users"].ToString(), users);
            }
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        /// <summary>Starts a server; with a state file, on the users and clock kept there.</summary>
        public static Server Start(int port, string dataFile, string stateFile = null) => new Server(port, dataFile, stateFile);

        internal bool IsOutdated(string version) =>
            Version.TryParse(MinClientVersion, out Version min) && (!Version.TryParse(version, out Version client) || client < min);

        /// <summary>A port that nothing listens on now.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                string answer;
                lock (_lock)
                {
                    try { answer = Answer(context.Request); }
                    catch (FileNotFoundException e)
                    {
                        context.Response.StatusCode = 404;
                        answer = e.Message;
                    }
                    catch (Exception e) { answer = JsonConvert.SerializeObject(new { result = -1, errorCode = Errors.ServerError, serverTime = Now, message = e.Message }); }
                    if (_stateFile != null) Save();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                // A server stopped while it answers ends here, as its listener has closed.
                try
                {
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception) when (!_listener.IsListening) { return; }
            }
        }

        /// <summary>Writes the users and the clock to the state file, whole or not at all.</summary>
        void Save()
        {
            File.WriteAllText(_stateFile + ".new", new JObject { ["clockOffset"] = _clockOffset, ["users"] = JObject.FromObject(users) }.ToString());
            File.Move(_stateFile + ".new", _stateFile, true);
        }

        string Answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.Trim('/');
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            // The server's clock moves on at least as far as the game clock did since the last request,
            // also when it started ahead of it (a game started again on the clock kept in the state file).
            if (double.TryParse(request.Headers["X-StandIn-Clock"], NumberStyles.Float, CultureInfo.InvariantCulture, out double gameClock))
            {
                _clockOffset = Math.Max(_clockOffset, gameClock + _lead - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0);
                _lead = Clock - gameClock;
            }
            switch (path)
            {
                case "geoip/json.gp":
                    // The address asking is this machine's: its country is the machine's region.
                    RegionInfo region = RegionInfo.CurrentRegion;
                    return new JObject
                    {
                        ["geoplugin_request"] = request.RemoteEndPoint.Address.ToString(),
                        ["geoplugin_countryCode"] = region.TwoLetterISORegionName,
                        ["geoplugin_countryName"] = region.EnglishName,
                    }.ToString(Formatting.None);
                case var bundle when bundle.StartsWith(BundleFiles.Path):
                    return BundleFiles.Read(bundle.Substring(BundleFiles.Path.Length));
                case var save when save.StartsWith("saves/"):
                    return users.Find(save.Substring("saves/".Length))?.save ?? throw new FileNotFoundException("no save");
                default:
                    return new Call(this, path, JObject.Parse(body)).Answer().ToString(Formatting.None);
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: GameServer PORT DATA-FILE [STATE-FILE]");
                return 2;
            }
            using (Start(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null))
            {
                Console.Error.WriteLine("game server stand-in on 127.0.0.1:" + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
