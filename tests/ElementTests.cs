using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Teltevex.KioskLibrary.TouchControls;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The button, choice, title and table header elements, through the page viewer's own loading.
	/// </summary>
	[Collection("Kiosk")]
	public class ElementTests
	{
		/// <summary>A page viewer that paints off screen and takes a tap.</summary>
		class Page : PageViewer
		{
			public void Paint()
			{
				using (Bitmap B = new Bitmap(Width, Height))
				using (Graphics G = Graphics.FromImage(B))
				{
					OnPaint(new PaintEventArgs(G, new Rectangle(0, 0, Width, Height)));
				}
			}

			/// <summary>Presses and releases the middle of the first element of the type.</summary>
			public void Tap(string TypeName)
			{
				Paint();
				ArrayList Elements = (ArrayList)typeof(PageViewer).GetField("Elements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
				object Element = Elements.ToArray().First(E => E.GetType().Name == TypeName);
				Rectangle R = (Rectangle)Element.GetType().GetProperty("Bounds").GetValue(Element);
				MouseEventArgs Args = new MouseEventArgs(MouseButtons.Left, 1, R.X + R.Width / 2, R.Y + R.Height / 2, 0);
				OnMouseDown(Args);
				OnMouseUp(Args);
			}
		}

		static string Data(string Name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "elem", Name);
		}

		static Page Open(string Name)
		{
			Page P = new Page();
			P.Size = new Size(800, 600);
			P.SetPage(new Uri(Data(Name)), "GET", null);
			return P;
		}

		[Fact]
		public void ButtonOpensItsUrlAndBackReturns()
		{
			using (Page P = Open("button.xml"))
			{
				P.Tap("ButtonElement");
				Assert.EndsWith("/second.xml", P.Url.AbsolutePath);
				P.GoBack();
				Assert.EndsWith("/button.xml", P.Url.AbsolutePath);
			}
		}

		[Fact]
		public void ChoiceSavesTheChosenValueAndGoesOn()
		{
			using (Page P = Open("choice.xml"))
			{
				string Saved = null;
				P.OnNewValue += (Name, Value) => Saved = Name + "=" + Value;
				// The middle of three equal rows is the second option.
				P.Tap("InputChoiceElement");
				Assert.Equal("colour=g", Saved);
				Assert.Equal("g", P.GetInputValue("colour"));
				Assert.EndsWith("/second.xml", P.Url.AbsolutePath);
			}
		}

		[Fact]
		public void TitleAndTableHeaderRenderOnScreenAndInPrint()
		{
			XmlDocument Doc = new XmlDocument();
			Doc.Load(Data("table.xml"));
			using (Page P = new Page())
			{
				foreach (bool IsPrint in new[] { false, true })
				{
					ArrayList List = new ArrayList();
					if (IsPrint) { PageViewer.LoadPrintElements(Doc.DocumentElement, List, P, true); }
					else { PageViewer.LoadElements(Doc.DocumentElement, List, P, true); }
					Assert.Equal(new[] { "TitleElement", "TableHeaderElement", "TableElement" }, List.ToArray().Select(E => E.GetType().Name));
					for (int i = 0; i < 2; i++)
					{
						using (Bitmap B = Draw(List[i], IsPrint))
						{
							int[] Pixels = Enumerable.Range(0, B.Width * B.Height).Select(n => B.GetPixel(n % B.Width, n / B.Width).ToArgb()).ToArray();
							Assert.True(Pixels.Any(c => c != Color.White.ToArgb()), List[i] + " drew nothing, print " + IsPrint);
							// Header cells are dark cells: filled grey on paper.
							Assert.True(i == 0 || !IsPrint || Pixels.Count(c => c == Color.FromArgb(210, 210, 210).ToArgb()) > 5000);
						}
					}
				}
			}
		}

		static Bitmap Draw(object Element, bool IsPrint)
		{
			Bitmap B = new Bitmap(600, 200);
			using (Graphics G = Graphics.FromImage(B))
			{
				G.Clear(Color.White);
				Element.GetType().GetMethod("Measure").Invoke(Element, new object[] { G, 560, 200, IsPrint });
				Element.GetType().GetMethod("Render").Invoke(Element, new object[] { G, new Rectangle(0, 0, 600, 200), 300, 0, 560, IsPrint });
			}
			return B;
		}
	}
}
