using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Teltevex.Tests
{
	/// <summary>
	/// A small http server on 127.0.0.1 for the tests: serves the texts put in Pages and keeps
	/// the bodies posted to it. It stops when disposed.
	/// </summary>
	public class LocalServer : IDisposable
	{
		public readonly Dictionary<string, string> Pages = new Dictionary<string, string>();
		public readonly List<string> Posted = new List<string>();
		public readonly string Root;
		private HttpListener MyListener = new HttpListener();

		public LocalServer()
		{
			Root = "http://127.0.0.1:" + FreePort() + "/";
			MyListener.Prefixes.Add(Root);
			MyListener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>A free tcp port on the loopback address.</summary>
		public static int FreePort()
		{
			TcpListener Probe = new TcpListener(IPAddress.Loopback, 0);
			Probe.Start();
			int Port = ((IPEndPoint)Probe.LocalEndpoint).Port;
			Probe.Stop();
			return Port;
		}

		private void Serve()
		{
			while (MyListener.IsListening)
			{
				HttpListenerContext Context;
				try { Context = MyListener.GetContext(); } catch { return; }
				string Body = new StreamReader(Context.Request.InputStream).ReadToEnd();
				string Text;
				lock (Posted)
				{
					if (Context.Request.HttpMethod == "POST") { Posted.Add(Body); }
					Pages.TryGetValue(Context.Request.Url.AbsolutePath.TrimStart('/'), out Text);
				}
				Context.Response.StatusCode = Text == null ? 404 : 200;
				byte[] Data = Encoding.UTF8.GetBytes(Text ?? "Not Found");
				Context.Response.OutputStream.Write(Data, 0, Data.Length);
				Context.Response.Close();
			}
		}

		public void Dispose() { MyListener.Close(); }
	}

	/// <summary>Shared steps of the tests.</summary>
	public static class TestKit
	{
		/// <summary>A new empty folder under the system's temporary folder.</summary>
		public static string NewFolder()
		{
			string Folder = Path.Combine(Path.GetTempPath(), "teltevex-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(Folder);
			return Folder;
		}

		/// <summary>Lets the message loop run until the condition holds or the time is up.</summary>
		public static bool WaitFor(Func<bool> Condition, int Milliseconds = 5000)
		{
			DateTime End = DateTime.Now.AddMilliseconds(Milliseconds);
			while (!Condition())
			{
				if (DateTime.Now > End) { return false; }
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}
	}
}
