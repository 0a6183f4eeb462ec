// Stand-in for Unity's UnityEngine API: WWW (file:// reads the file; http and https do a real GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// A download. A file:// URL is read at once; an http(s) URL is fetched with a GET in the
	/// background, and isDone turns true when it ends. error is null on success, else the reason
	/// (a status other than 2xx gives e.g. "404 Not Found"). Host names reserved for examples and
	/// tests (.example, .invalid, .test, .localhost and example.com/net/org, RFC 2606) never
	/// resolve, so they fail at once without a lookup, as a device would find. Every URL asked
	/// for is kept in requestedURLs and printed to standard output.
	/// </summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

		readonly Task<byte[]> m_Task;
		byte[] m_Bytes;
		string m_Error;
		bool m_Done;
		Texture2D m_Texture;

		/// <summary>The URLs of every WWW made since the last Engine.Reset, for the host to inspect.</summary>
		public static readonly List<string> requestedURLs = new List<string>();

		public WWW(string url)
		{
			requestedURLs.Add(url);
			Console.Out.WriteLine("WWW: " + url);
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
					m_Done = true;
				}
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && IsReserved(uri.Host))
				{
					Fail("Couldn't resolve host name");
				}
				else if (uri.Scheme == "http" || uri.Scheme == "https")
				{
					m_Task = Get(uri);
				}
				else Fail("Unsupported URL");
			}
			catch (Exception e)
			{
				Fail(e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message);
			}
		}

		static bool IsReserved(string host)
		{
			host = host.ToLowerInvariant().TrimEnd('.');
			foreach (string name in new[] { "example", "invalid", "test", "localhost", "example.com", "example.net", "example.org" })
				if (host == name && name.Contains(".") || host.EndsWith("." + name)) return true;
			return false;
		}

		static async Task<byte[]> Get(Uri uri)
		{
			using (HttpResponseMessage response = await s_Client.GetAsync(uri).ConfigureAwait(false))
			{
				if (!response.IsSuccessStatusCode)
					throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
		}

		void Fail(string error)
		{
			m_Error = error;
			m_Bytes = new byte[0];
			m_Done = true;
		}

		public bool isDone
		{
			get
			{
				if (!m_Done && m_Task != null && m_Task.IsCompleted)
				{
					if (m_Task.Status == TaskStatus.RanToCompletion) { m_Bytes = m_Task.Result; m_Done = true; }
					else
					{
						Exception e = m_Task.Exception != null ? m_Task.Exception.GetBaseException() : null;
						Fail(e is TaskCanceledException ? "Request timeout" : e != null ? e.Message : "Request canceled");
					}
				}
				return m_Done;
			}
		}

		/// <summary>Waits for a pending download (Unity would throw; the stand-in blocks instead).</summary>
		void Wait()
		{
			if (isDone) return;
			try { m_Task.Wait(); } catch (AggregateException) { }
			bool unused = isDone;
		}

		public string error { get { return isDone ? m_Error : null; } }

		public byte[] bytes { get { Wait(); return m_Bytes; } }

		public string text { get { Wait(); return new UTF8Encoding(false).GetString(m_Bytes); } }

		public Texture2D texture
		{
			get
			{
				Wait();
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					if (!m_Texture.LoadImage(m_Bytes)) m_Texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
				}
				return m_Texture;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public void Dispose() { }
	}
}
