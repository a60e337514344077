using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Teltevex.Client.TouchGUI
{
	/// <summary>
	/// A light control drawn by its RenderContainer (or a parent RenderControl); Bounds are relative to the parent.
	/// </summary>
	public class RenderControl
	{
		private Rectangle MyBounds;
		private bool MyVisible = true;
		private string MyText;
		private List<RenderControl> MyControls = new List<RenderControl>();
		internal RenderControl Parent;
		internal RenderContainer Container;

		/// <summary>Where the control is, relative to its parent.</summary>
		public Rectangle Bounds
		{
			get { return MyBounds; }
			set
			{
				if (MyBounds != value)
				{
					Invalidate();
					bool Resized = MyBounds.Size != value.Size;
					MyBounds = value;
					if (Resized) { OnResize(); }
					Invalidate();
				}
			}
		}

		/// <summary>Width of the control.</summary>
		public int Width
		{
			get { return MyBounds.Width; }
		}

		/// <summary>Height of the control.</summary>
		public int Height
		{
			get { return MyBounds.Height; }
		}

		/// <summary>Whether the control is drawn and can be pressed.</summary>
		public bool Visible
		{
			get { return MyVisible; }
			set
			{
				if (MyVisible != value)
				{
					MyVisible = value;
					Invalidate(true);
				}
			}
		}

		/// <summary>The control's text.</summary>
		public string Text
		{
			get { return MyText; }
			set
			{
				if (MyText != value)
				{
					MyText = value;
					Invalidate();
				}
			}
		}

		/// <summary>Adds a child control, placed relative to this one.</summary>
		public void AddRenderControl(RenderControl NewControl)
		{
			NewControl.Parent = this;
			MyControls.Add(NewControl);
		}

		/// <summary>Called when the size changes.</summary>
		public virtual void OnResize()
		{
		}

		/// <summary>Draws the control with the canvas's origin at its top left; the base draws the children.</summary>
		public virtual void Render(Graphics Canvas)
		{
			RenderAll(Canvas, MyControls);
		}

		internal static void RenderAll(Graphics Canvas, List<RenderControl> Controls)
		{
			foreach (RenderControl Child in Controls)
			{
				if (Child.Visible)
				{
					System.Drawing.Drawing2D.GraphicsState State = Canvas.Save();
					Canvas.TranslateTransform(Child.Bounds.X, Child.Bounds.Y);
					Child.Render(Canvas);
					Canvas.Restore(State);
				}
			}
		}

		/// <summary>Asks the container to draw the control again.</summary>
		public void Invalidate()
		{
			Invalidate(false);
		}

		private void Invalidate(bool Always)
		{
			RenderContainer Owner = Container;
			for (RenderControl Up = Parent; Owner == null && Up != null; Up = Up.Parent) { Owner = Up.Container; }
			if (Owner == null || Owner.IsDisposed || (!Always && !IsShown)) { return; }
			Rectangle Area = ContainerBounds;
			Area.Inflate(2, 2);
			if (Owner.InvokeRequired) { Owner.BeginInvoke(new MethodInvoker(delegate { Owner.Invalidate(Area); })); }
			else { Owner.Invalidate(Area); }
		}

		private bool IsShown
		{
			get { return Visible && (Parent == null || Parent.IsShown); }
		}

		/// <summary>Bounds in the container's coordinates.</summary>
		internal Rectangle ContainerBounds
		{
			get
			{
				Rectangle Result = MyBounds;
				for (RenderControl Up = Parent; Up != null; Up = Up.Parent) { Result.Offset(Up.Bounds.Location); }
				return Result;
			}
		}

		/// <summary>The deepest shown control at the point (container coordinates), or null.</summary>
		internal static RenderControl Find(List<RenderControl> Controls, Point At)
		{
			for (int i = Controls.Count - 1; i >= 0; i--)
			{
				RenderControl Child = Controls[i];
				if (Child.Visible && Child.ContainerBounds.Contains(At)) { return Find(Child.MyControls, At) ?? Child; }
			}
			return null;
		}

		/// <summary>Called when the control is pressed.</summary>
		internal virtual void Press()
		{
		}

		/// <summary>Called when the press ends, inside the control or not.</summary>
		internal virtual void Release(bool Inside)
		{
		}
	}
}
