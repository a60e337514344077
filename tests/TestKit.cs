using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.KioskLibrary;
using Teltevex.KioskLibrary.TouchControls;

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

	/// <summary>A page viewer that paints off screen and takes touches as the touch screen gives them.</summary>
	public class TestPage : PageViewer
	{
		/// <summary>Opens the page and lays it out.</summary>
		public void Go(string Url)
		{
			Navigate(new Uri(Url).AbsoluteUri);
			Paint().Dispose();
		}

		/// <summary>The page drawn on black.</summary>
		public Bitmap Paint()
		{
			Bitmap B = new Bitmap(Width, Height);
			using (Graphics G = Graphics.FromImage(B))
			{
				G.Clear(Color.Black);
				OnPaint(new PaintEventArgs(G, new Rectangle(0, 0, Width, Height)));
			}
			return B;
		}

		/// <summary>Presses, moves and releases, then draws the page again.</summary>
		public void Drag(Point From, Point To)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, From.X, From.Y, 0));
			OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, To.X, To.Y, 0));
			OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, To.X, To.Y, 0));
			Paint().Dispose();
		}

		public void Tap(Point At)
		{
			Drag(At, At);
		}

		/// <summary>Draws the page and taps the middle of the element's place.</summary>
		public void Tap(object Element)
		{
			Paint().Dispose();
			Rectangle R = (Rectangle)TestKit.Get(Element, "Bounds");
			Tap(new Point(R.X + R.Width / 2, R.Y + R.Height / 2));
		}

		/// <summary>The page's first element of the type named.</summary>
		public object Element(string TypeName)
		{
			return ((ArrayList)TestKit.Get(this, "Elements")).ToArray().FirstOrDefault(E => E.GetType().Name == TypeName);
		}
	}

	/// <summary>Shared steps of the tests.</summary>
	public static class TestKit
	{
		/// <summary>The folder of the test assembly.</summary>
		public static readonly string Folder = Path.GetDirectoryName(typeof(TestKit).Assembly.Location);

		/// <summary>A test data file, in tests/data/Area.</summary>
		public static string Data(string Area, string Name)
		{
			return Path.Combine(Folder, "data", Area, Name);
		}

		/// <summary>A page viewer of the size given, showing the page.</summary>
		public static TestPage Open(string Url, int Width, int Height)
		{
			TestPage P = new TestPage();
			P.Size = new Size(Width, Height);
			P.Go(Url);
			return P;
		}

		/// <summary>A field or property of an object or its base classes, public or not.</summary>
		public static object Get(object Target, string Name)
		{
			BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type T = Target.GetType(); ; T = T.BaseType)
			{
				FieldInfo F = T.GetField(Name, Any);
				if (F != null) { return F.GetValue(Target); }
				PropertyInfo P = T.GetProperty(Name, Any);
				if (P != null) { return P.GetValue(Target); }
			}
		}

		/// <summary>A new empty folder under the system's temporary folder.</summary>
		public static string NewFolder()
		{
			string Folder = Path.Combine(Path.GetTempPath(), "teltevex-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(Folder);
			return Folder;
		}

		/// <summary>
		/// Shows a kiosk window made as Program.Main makes it after the licence check (its options and
		/// words), with no timeout and no printer.
		/// </summary>
		public static T StartKiosk<T>() where T : Form, new()
		{
			AppSettings.HasPin = AppSettings.HasLanguageFile = AppSettings.HasHomePage = AppSettings.HasExtendedStyles = true;
			AppSettings.HasPageAlignment = AppSettings.HasSearchPage = AppSettings.HasKeyboard = AppSettings.HasPrinter = AppSettings.HasTimeout = true;
			AppSettings.PinpadPosition = PinpadPositions.BelowTaskBar;
			AppSettings.Timeout = 0;
			AppSettings.Printer = false;
			Info.AddKioskLanguage();
			Language.Start();
			T Kiosk = new T();
			Kiosk.Show();
			WaitFor(() => false, 200);
			return Kiosk;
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
