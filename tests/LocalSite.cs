/*
 * Serves a small in-memory web site over HTTP on the loopback address so the crawler tests have
 * real requests to make. The constructor picks a free port, starts an HttpListener and runs a
 * background thread that hands each request to the thread pool. Serve records the request, answers
 * with the page text or a 404, gzips HTML when the client accepts it, and can delay or stall
 * responses. Tests read Requests through Hits to learn which paths were fetched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SiteVerify.Tests
{
	/// <summary>
	/// A small web site served by HttpListener on 127.0.0.1 at a free port; pages are
	/// given by path, anything else answers 404. HTML is gzipped when the client asks.
	/// </summary>
	internal sealed class LocalSite : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Lookups ignore case, so paths differing only in case reach the same page.
		/// </summary>
		public readonly Dictionary<string, string> Pages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Each entry is the HTTP method and path; it is written from pool threads, so all access
		/// takes a lock on the list.
		/// </summary>
		public readonly List<string> Requests = new List<string>();
		public readonly string Root;
		public int DelayMS;

		public LocalSite()
		{
			// Binding to port 0 makes the OS choose a free port. The port is released right away
			// and then claimed by the HttpListener prefix.
			TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int iPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			Root = string.Format("http://127.0.0.1:{0}/", iPort);
			listener.Prefixes.Add(Root);
			listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Requests made for a path (any method).
		/// </summary>
		public int Hits(string sPath)
		{
			lock (Requests)
			{
				// Matches on the trailing " path" so GET and HEAD requests for the same path both
				// count.
				return Requests.FindAll(s => s.EndsWith(" " + sPath, StringComparison.OrdinalIgnoreCase)).Count;
			}
		}

		private void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					// GetContext throws once the listener is closed, which ends this thread.
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(o => Serve(ctx));
			}
		}

		private void Serve(HttpListenerContext ctx)
		{
			string sPath = ctx.Request.Url.AbsolutePath;
			lock (Requests)
			{
				Requests.Add(ctx.Request.HttpMethod + " " + sPath);
			}
			Thread.Sleep(DelayMS);
			string sBody;
			HttpListenerResponse resp = ctx.Response;
			if (Pages.TryGetValue(sPath, out sBody))
			{
				resp.ContentType = sPath.EndsWith(".png") ? "image/png"
					: sPath.EndsWith(".txt") ? "text/plain" : "text/html; charset=utf-8";
			}
			else
			{
				resp.StatusCode = 404;
				resp.ContentType = "text/html";
				sBody = "<html><body>not found</body></html>";
			}
			byte[] ab = Encoding.UTF8.GetBytes(sBody);
			// Only HTML is compressed, and only when the request's Accept-Encoding mentions gzip.
			if (resp.ContentType.StartsWith("text/html") && (ctx.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
			{
				MemoryStream mstrm = new MemoryStream();
				// The GZipStream has to be disposed before ToArray so that the compressed data is
				// complete.
				using (GZipStream gz = new GZipStream(mstrm, CompressionMode.Compress))
				{
					gz.Write(ab, 0, ab.Length);
				}
				ab = mstrm.ToArray();
				resp.AddHeader("Content-Encoding", "gzip");
			}
			try
			{
				resp.ContentLength64 = ab.Length;
				if (ctx.Request.HttpMethod != "HEAD")
				{
					// a page named "stall" sends half its body, then waits before the rest
					int cbFirst = sPath.Contains("stall") ? ab.Length / 2 : ab.Length;
					resp.OutputStream.Write(ab, 0, cbFirst);
					resp.OutputStream.Flush();
					// The 8-second pause applies only after half a "stall" body has been sent;
					// every other response sends everything and does not wait.
					Thread.Sleep(cbFirst < ab.Length ? 8000 : 0);
					resp.OutputStream.Write(ab, cbFirst, ab.Length - cbFirst);
				}
				resp.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Closing the listener also stops the Listen loop.
		/// </summary>
		public void Dispose()
		{
			listener.Close();
		}
	}
}
