using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Teltevex.Client.TouchGUI
{
	/// <summary>
	/// A double-buffered control that holds light RenderControls, draws them in RenderControls and passes presses to them.
	/// </summary>
	public class RenderContainer : Control
	{
		private List<RenderControl> MyControls = new List<RenderControl>();
		private Rectangle MyInnerBounds;
		private RenderControl MyPressed;

		/// <summary>Makes an empty container.</summary>
		public RenderContainer()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		/// <summary>Makes the parent's window first, as Windows does (Mono would keep this window outside an unmade parent).</summary>
		protected override void CreateHandle()
		{
			if (Parent != null && !Parent.IsHandleCreated) { Parent.Handle.ToString(); }
			if (!IsHandleCreated) { base.CreateHandle(); }
		}

		/// <summary>Redraws the control when it is resized or laid out again, as Windows does for ResizeRedraw (Mono does not).</summary>
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		/// <summary>The area of the content inside the control.</summary>
		public Rectangle InnerBounds
		{
			get { return MyInnerBounds; }
			set { MyInnerBounds = value; }
		}

		/// <summary>Adds a light control, placed relative to this one.</summary>
		public void AddRenderControl(RenderControl NewControl)
		{
			NewControl.Container = this;
			MyControls.Add(NewControl);
		}

		/// <summary>Draws the shown light controls.</summary>
		protected void RenderControls(PaintEventArgs e)
		{
			RenderControl.RenderAll(e.Graphics, MyControls);
		}

		/// <summary>Presses the light control under the point.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			MyPressed = RenderControl.Find(MyControls, e.Location);
			if (MyPressed != null) { MyPressed.Press(); }
			base.OnMouseDown(e);
		}

		/// <summary>Ends the press; a control released inside acts on it.</summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			RenderControl Pressed = MyPressed;
			MyPressed = null;
			if (Pressed != null) { Pressed.Release(Pressed.Visible && Pressed.ContainerBounds.Contains(e.Location)); }
			base.OnMouseUp(e);
		}
	}
}
