// Stand-in plumbing: the HTTP listener on this machine that the server stand-ins (the SOAP services,
// the update and news server) answer through. Not the product's code.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BELRIDOR.Stubs.Servers
{
	public abstract class HttpStandIn : IDisposable
	{
		HttpListener _mListener;
		Thread _mThread;

		/// <summary>The address the clients are given once started.</summary>
		public string Address { get; private set; }

		/// <summary>The address of the server below its root ("http://HOST:PORT/").</summary>
		protected abstract string AddressBelow(string root);

		/// <summary>Answers one request.</summary>
		protected abstract void Handle(HttpListenerContext context);

		/// <summary>Answers a request whose handling failed.</summary>
		protected virtual void OnFailure(HttpListenerContext context, Exception ex)
		{
			context.Response.Abort();
		}

		/// <summary>Starts listening on the host and port (port 0: a free port of this machine).</summary>
		public string Start(string host = "127.0.0.1", int port = 0)
		{
			if (port == 0) port = FindFreePort();
			string root = "http://" + host + ":" + port + "/";
			_mListener = new HttpListener();
			_mListener.Prefixes.Add(root);
			_mListener.Start();
			Address = AddressBelow(root);
			_mThread = new Thread(Listen) { IsBackground = true, Name = GetType().Name };
			_mThread.Start();
			return Address;
		}

		public void Stop()
		{
			if (_mListener == null) return;
			try { _mListener.Stop(); _mListener.Close(); } catch (ObjectDisposedException) { }
			_mListener = null;
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>Answers with a status, a content type and a body (and the time it was last changed, when given).</summary>
		protected static void Write(HttpListenerResponse response, int status, string contentType, byte[] data, DateTime? modified = null)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			if (modified.HasValue)
				response.Headers[HttpResponseHeader.LastModified] = modified.Value.ToString("R");
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.OutputStream.Close();
		}

		protected static void Write(HttpListenerResponse response, int status, string contentType, string text)
		{
			Write(response, status, contentType, Encoding.UTF8.GetBytes(text));
		}

		static int FindFreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					var listener = _mListener;
					if (listener == null) return;
					context = listener.GetContext();
				}
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; }
				try { Handle(context); }
				catch (Exception ex) { try { OnFailure(context, ex); } catch (Exception) { } }
			}
		}
	}
}
