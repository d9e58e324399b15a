using System;
using System.IO;
using System.Net;
using System.Text;

namespace ZenraTra.Net
{
	/// <summary>
	/// Fetches a web resource with HttpWebRequest and reports what came back.
	/// </summary>
	public class HttpGet
	{
		/// <summary>
		/// Request settings and results of one GetPage call.
		/// </summary>
		public class GetResult
		{
			/// <summary>address to request</summary>
			public string sUrl;
			/// <summary>read/write timeout in milliseconds</summary>
			public int iRwTimeoutMS = 300000;
			/// <summary>HTTP status of the answer (also for error answers)</summary>
			public HttpStatusCode status;
			/// <summary>Content-Type header</summary>
			public string sContentType;
			/// <summary>character set of the answer</summary>
			public string sCharSet;
			/// <summary>Content-Length header, -1 when unknown</summary>
			public int cbContentLength = -1;
			/// <summary>address that answered, after redirections</summary>
			public string sUrlFinal;
			/// <summary>body as text (not read for HEAD)</summary>
			public string sResult;
			/// <summary>message when the request failed</summary>
			public string sError;
		}

		private string sMethod = "GET";

		/// <summary>
		/// HTTP method (GET unless set).
		/// </summary>
		public string Method
		{
			get { return sMethod; }
			set { sMethod = value; }
		}

		/// <summary>
		/// Prepares the request before it is sent.
		/// </summary>
		public virtual void BeforeRequest(HttpWebRequest rqst, GetResult grslt)
		{
			rqst.Method = Method;
			// ReadWriteTimeout covers reading and writing the streams; the connection timeout
			// keeps its default.
			rqst.ReadWriteTimeout = grslt.iRwTimeoutMS;
		}

		/// <summary>
		/// Requests grslt.sUrl and fills grslt with the answer.
		/// </summary>
		/// <returns>true on a 2xx answer</returns>
		public bool GetPage(GetResult grslt)
		{
			try
			{
				HttpWebRequest rqst = (HttpWebRequest)WebRequest.Create(grslt.sUrl);
				BeforeRequest(rqst, grslt);
				HttpWebResponse resp;
				try
				{
					resp = (HttpWebResponse)rqst.GetResponse();
				}
				catch (WebException ex)
				{
					// Error answers such as 404 arrive as a WebException that still holds the
					// response, so status and body are filled as for a success.
					resp = ex.Response as HttpWebResponse;
					if (resp == null)
					{
						// Without a response (a name that does not resolve, a timeout), the outer
						// catch puts the message into sError.
						throw;
					}
				}
				using (resp)
				{
					grslt.status = resp.StatusCode;
					grslt.sContentType = resp.ContentType;
					grslt.sCharSet = resp.CharacterSet;
					// ContentLength is -1 when the header is missing, which keeps the documented
					// "unknown" value.
					grslt.cbContentLength = (int)resp.ContentLength;
					grslt.sUrlFinal = resp.ResponseUri.ToString();
					if (rqst.Method != "HEAD")
					{
						Encoding enc = Encoding.UTF8;
						try
						{
							if (!string.IsNullOrEmpty(grslt.sCharSet))
							{
								// An unknown charset name makes GetEncoding throw
								// ArgumentException, and UTF-8 is kept.
								enc = Encoding.GetEncoding(grslt.sCharSet);
							}
						}
						catch (ArgumentException)
						{
						}
						using (StreamReader srdr = new StreamReader(resp.GetResponseStream(), enc))
						{
							grslt.sResult = srdr.ReadToEnd();
						}
					}
					int iStatus = (int)resp.StatusCode;
					if (iStatus < 200 || iStatus > 299)
					{
						// For example "404 Not Found". The body has still been read into sResult.
						grslt.sError = string.Format("{0} {1}", iStatus, resp.StatusDescription);
						return false;
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				grslt.sError = ex.Message;
				return false;
			}
		}
	}

	/// <summary>
	/// HttpGet that can ask for a gzip-compressed answer and unpacks it.
	/// </summary>
	public class HttpGzipGet : HttpGet
	{
		private bool bGzip;

		/// <param name="bGzip">true to ask for gzip</param>
		public HttpGzipGet(bool bGzip)
		{
			this.bGzip = bGzip;
		}

		/// <summary>
		/// Prepares the request; asks for gzip when wanted.
		/// </summary>
		public override void BeforeRequest(HttpWebRequest rqst, GetResult grslt)
		{
			// The base call sets Method and the timeout first.
			base.BeforeRequest(rqst, grslt);
			if (bGzip)
			{
				// This sends Accept-Encoding: gzip and unpacks the body before GetPage reads it,
				// so sResult is always text.
				rqst.AutomaticDecompression = DecompressionMethods.GZip;
			}
		}
	}
}
