// Stand-in for the game's own server (not rebuilt): a plain HTTP listener on this machine that answers only the
// content list the preloader asks for (no asset bundles: all content ships in Resources). Every other request,
// the server commands among them, gets 404, and the game handles that failure as its code says.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class GameServerStandIn : IDisposable
	{
		const string CONTENT_LIST = "/AssetBundlesMeta.abmeta";

		readonly HttpListener m_Listener = new HttpListener();

		// "127.0.0.1:port" of the listener, for the host's name mapping.
		public string Address { get; private set; }

		public static GameServerStandIn Start()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var server = new GameServerStandIn { Address = "127.0.0.1:" + port };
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
				string path = context.Request.Url.AbsolutePath;
				bool known = path.StartsWith("/unity/") && path.EndsWith(CONTENT_LIST);
				byte[] body = Encoding.UTF8.GetBytes(known ? "{}" : "");
				context.Response.StatusCode = known ? 200 : 404;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			m_Listener.Close();
		}
	}
}
