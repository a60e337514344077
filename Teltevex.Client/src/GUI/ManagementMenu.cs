using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// The management panel: the values set on it listed as touch rows (name and value). Touching a row
	/// asks for its value to be edited: a yes/no or listed value as a choice, any other as text.
	/// </summary>
	public class ManagementMenu : Panel
	{
		private List<ValueRow> MyRows = new List<ValueRow>();

		/// <summary>
		/// Raised with a row's name and value when a row with a text value is touched.
		/// </summary>
		public event VStringString OnValueEdit;

		/// <summary>
		/// Raised with a row's name, value and the values it can take when a row with a choice is touched.
		/// </summary>
		public event ChoiceEditHandler OnChoiceEdit;

		/// <summary>
		/// An empty panel.
		/// </summary>
		public ManagementMenu()
		{
			AutoScroll = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		/// <summary>
		/// Shows a value under its name ("~Name" for a word of the language), adding a row for a new name.
		/// A text given for a value that was yes/no or listed is read back into that kind.
		/// </summary>
		public void SetValue(String Name, Object Value)
		{
			ValueRow Row = MyRows.Find(delegate(ValueRow Old) { return Old.Name == Name; });
			if (Row == null)
			{
				Row = new ValueRow();
				Row.Name = Name;
				Row.Click += Row_Click;
				MyRows.Add(Row);
				Controls.Add(Row);
				Arrange();
			}
			else if (Value is String && (Row.Value is Boolean || Row.Value is Enum))
			{
				Value = Row.Value is Boolean ? Boolean.Parse((String)Value) : Enum.Parse(Row.Value.GetType(), (String)Value, true);
			}
			Row.Value = Value;
			Row.Text = Convert.ToString(Value);
		}

		private void Row_Click(Object Sender, EventArgs e)
		{
			ValueRow Row = (ValueRow)Sender;
			if (Row.Value is Boolean || Row.Value is Enum)
			{
				if (OnChoiceEdit != null)
				{
					OnChoiceEdit(Row.Name, Row.Value.ToString(), Row.Value is Boolean ? new String[] { "True", "False" } : Enum.GetNames(Row.Value.GetType()));
				}
			}
			else if (OnValueEdit != null)
			{
				OnValueEdit(Row.Name, Row.Text);
			}
		}

		private void Arrange()
		{
			Int32 High = Style.DefaultBarHeight;
			for (Int32 i = 0; i < MyRows.Count; i++)
			{
				MyRows[i].SetBounds(Style.DefaultMargin, AutoScrollPosition.Y + High * 3 / 2 + i * (High + Style.DefaultMargin), ClientSize.Width - Style.DefaultMargin * 2, High);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Arrange();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRoundRectangle(Style.MenuBrush, new Rectangle(0, AutoScrollPosition.Y, ClientSize.Width, Style.DefaultBarHeight * 5 / 4), Style.DefaultRoundingAmount);
			e.Graphics.DrawTextInMiddle(Language.Get("ManagementMenu"), Style.DefaultBarHeight * 0.6f, Style.TextBrush, new Rectangle(0, AutoScrollPosition.Y, ClientSize.Width, Style.DefaultBarHeight * 5 / 4));
		}

		/// <summary>
		/// One touch row: the name at the left and the value (its Text) at the right.
		/// </summary>
		private class ValueRow : Control
		{
			public Object Value;

			public ValueRow()
			{
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
				BackColor = Color.Transparent;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				Rectangle Box = new Rectangle(0, 0, Width - Style.ShadowWidth, Height - Style.ShadowWidth);
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				e.Graphics.FillRoundRectangle(Art.ShadowBrush, new Rectangle(Style.ShadowWidth, Style.ShadowWidth, Box.Width, Box.Height), Style.DefaultRoundingAmount);
				e.Graphics.FillRoundRectangle(Style.GetForeBrush(Box), Box, Style.DefaultRoundingAmount);
				Rectangle Half = new Rectangle(Style.DefaultMargin, 0, Box.Width / 2 - Style.DefaultMargin, Box.Height);
				e.Graphics.DrawTextInMiddleLeft(Language.Parse(Name), Box.Height * 0.5f, Style.SymbolBrush, Half);
				Half.Offset(Box.Width / 2, 0);
				e.Graphics.DrawTextInMiddleLeft(Text, Box.Height * 0.5f, Style.SymbolBrush, Half);
			}
		}
	}
}
