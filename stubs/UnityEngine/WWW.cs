// Stand-in for the Unity engine (not rebuilt): WWW, a real HTTP GET/POST (or a file:// read) running in the background;
// a coroutine that yields it waits until isDone. Engine.HostMap sends a mapped host name to an address on this machine.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly System.Threading.Tasks.Task m_Task;
		byte[] m_Bytes;
		string m_Error;
		bool m_ForBundle;

		public WWW(string url) : this(url, (byte[])null) { }

		public WWW(string url, WWWForm form) : this(url, form.data) { }

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			m_Task = System.Threading.Tasks.Task.Run(() => Send(postData));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url) { m_ForBundle = true };

		public string url { get; }
		public bool isDone => m_Task.IsCompleted;
		public float progress => isDone ? 1f : 0f;
		public string error => isDone ? m_Error : null;
		public byte[] bytes => isDone ? m_Bytes ?? new byte[0] : null;
		public string text => isDone && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF') : "";

		public Texture2D textureNonReadable
		{
			get
			{
				var texture = new Texture2D(8, 8);
				if (isDone && m_Bytes != null) texture.LoadImage(m_Bytes);
				return texture;
			}
		}

		// Unity's bundle format can't be read here: a downloaded bundle answers as unreadable.
		public AssetBundle assetBundle
		{
			get
			{
				if (isDone && m_Error == null && m_ForBundle) Debug.LogError("The AssetBundle '" + url + "' can't be loaded because it is not a valid AssetBundle.");
				return null;
			}
		}

		async System.Threading.Tasks.Task Send(byte[] postData)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile)
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				if (Engine.HostMap.TryGetValue(uri.Host, out string address))
				{
					var mapped = new Uri(address.Contains("://") ? address : "http://" + address);
					uri = new UriBuilder(uri) { Scheme = mapped.Scheme, Host = mapped.Host, Port = mapped.Port }.Uri;
				}
				HttpResponseMessage response;
				if (postData == null)
				{
					response = await s_Client.GetAsync(uri);
				}
				else
				{
					var content = new ByteArrayContent(postData);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					response = await s_Client.PostAsync(uri, content);
				}
				m_Bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + new Uri(url).LocalPath : (e.InnerException ?? e).Message;
			}
		}

		public void Dispose() { }
	}
}
