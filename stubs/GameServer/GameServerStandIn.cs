// Stand-in for the game's own server (not rebuilt): a plain HTTP listener on this machine. It answers the content list
// the preloader asks for (no asset bundles: all content ships in Resources), the CDN params (pointing at itself), the
// metric reports (taken) and the server commands (/server/command.php, GameServerCommands.cs), from the requests it got
// and from its own data file beside it (GameServerData.json: what only the server holds). What it keeps per user is
// written to a file in the folder it is given (the host's data folder). Anything else (the localisation texts) gets 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
	public sealed partial class GameServerStandIn : IDisposable
	{
		const string CONTENT_LIST = "/AssetBundlesMeta.abmeta";
		const string CDN_PARAMS = "/partner/cdn/index.php";
		const string METRIC_PATH = "/partner/metric/";
		const string COMMAND_PATH = "/server/command.php";
		const string DATA_FILE = "GameServerData.json";
		const string STATE_FILE = "game-server.json";

		static readonly JsonSerializerOptions s_StateOptions = new JsonSerializerOptions { IncludeFields = true };

		readonly HttpListener m_Listener = new HttpListener();
		JsonObject m_Data;
		ServerState m_State;
		string m_StatePath;

		// "127.0.0.1:port" of the listener, for the host's name mapping.
		public string Address { get; private set; }

		// Starts the server; what it keeps is stored in the given folder.
		public static GameServerStandIn Start(string stateFolder)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var server = new GameServerStandIn { Address = "127.0.0.1:" + port };
			server.m_Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, DATA_FILE))).AsObject();
			server.m_StatePath = Path.Combine(stateFolder, STATE_FILE);
			server.m_State = File.Exists(server.m_StatePath) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(server.m_StatePath), s_StateOptions) : new ServerState();
			server.m_Listener.Prefixes.Add("http://" + server.Address + "/");
			server.m_Listener.Start();
			Task.Run(server.Serve);
			return server;
		}

		async Task Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await m_Listener.GetContextAsync(); }
				catch (Exception) { return; }
				JsonNode answer;
				try { answer = Answer(context.Request); }
				catch (Exception e)
				{
					Console.WriteLine("[game server] " + context.Request.Url.AbsolutePath + ": " + e.Message);
					answer = null;
				}
				byte[] body = Encoding.UTF8.GetBytes(answer == null ? "" : answer.ToJsonString());
				context.Response.StatusCode = answer == null ? 404 : 200;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		// The answer to a request, null for one the server does not know.
		JsonNode Answer(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath;
			if (path.StartsWith("/unity/") && path.EndsWith(CONTENT_LIST))
			{
				return new JsonObject();
			}
			if (path == CDN_PARAMS)
			{
				return new JsonObject { ["url"] = "http://" + Address, ["version"] = m_Data["content_version"].GetValue<long>() };
			}
			if (!path.StartsWith(METRIC_PATH) && path != COMMAND_PATH)
			{
				return null;
			}
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			if (path.StartsWith(METRIC_PATH))
			{
				// the statistics reports (a form with "reports") and the bundle download times (a JSON body)
				string reports = HttpUtility.ParseQueryString(body)["reports"];
				m_State.MetricReports += reports != null ? JsonNode.Parse(reports).AsArray().Count : 1;
				Store();
				return new JsonObject { ["status"] = STATUS_OK };
			}
			var form = HttpUtility.ParseQueryString(body);
			JsonObject answer = AnswerCommand(form["command"], form["user_id"] ?? "", JsonNode.Parse(form["data"] ?? "{}").AsObject());
			if (answer != null)
			{
				answer["server_time"] = Now;
				Store();
			}
			return answer;
		}

		static long Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		void Store()
		{
			File.WriteAllText(m_StatePath, JsonSerializer.Serialize(m_State, s_StateOptions));
		}

		public void Dispose()
		{
			m_Listener.Close();
		}
	}
}
