// Stands in for the drawing engine's windows: the area's child window and the overview window,
// placed inside the window handle the library gives. They turn the mouse and keyboard input a
// user gives them into the area's callbacks, and draw nothing but their background. Input also
// lets code hand an area the input a user would give its window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Draw
{
	public class AreaWindow : Control
	{
		private readonly AreaState area_;
		private readonly IntPtr parent_;

		private AreaWindow(AreaState area, IntPtr parent)
		{
			area_ = area;
			parent_ = parent;
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Parented by handle when the owner is not a WinForms control (a WPF HwndHost).
				if (Parent == null && parent_ != IntPtr.Zero) { cp.Parent = parent_; cp.Style |= 0x40000000; }
				return cp;
			}
		}

		/// <summary>Makes the window inside the given parent window handle.</summary>
		public static AreaWindow Create(AreaState area, IntPtr parent, int left, int top, int width, int height)
		{
			AreaWindow window = new AreaWindow(area, parent);
			window.SetBounds(left, top, width, height);
			Control owner = Control.FromHandle(parent);
			if (owner != null) { owner.Controls.Add(window); }
			window.CreateControl();
			IntPtr handle = window.Handle;
			return window;
		}

		protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (area_ != null) { area_.Mouse(e.Button == MouseButtons.Right ? AreaEvent.MouseRButtonDown : e.Button == MouseButtons.Middle ? AreaEvent.MouseMButtonDown : AreaEvent.MouseLButtonDown, e.X, e.Y); } }
		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); if (area_ != null) { area_.Mouse(e.Button == MouseButtons.Right ? AreaEvent.MouseRButtonUp : e.Button == MouseButtons.Middle ? AreaEvent.MouseMButtonUp : AreaEvent.MouseLButtonUp, e.X, e.Y); } }
		protected override void OnMouseDoubleClick(MouseEventArgs e) { base.OnMouseDoubleClick(e); if (area_ != null) { area_.Mouse(e.Button == MouseButtons.Right ? AreaEvent.MouseRButtonDblClick : AreaEvent.MouseLButtonDblClick, e.X, e.Y); } }
		protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); if (area_ != null) { Point p = PointToClient(Cursor.Position); area_.Mouse(AreaEvent.MouseEnter, p.X, p.Y); } }
		protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); if (area_ != null) { Point p = PointToClient(Cursor.Position); area_.Mouse(AreaEvent.MouseExit, p.X, p.Y); } }
		protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); if (area_ != null) { area_.Key(AreaEvent.KeyDown, (uint)e.KeyCode, State(e)); } }
		protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); if (area_ != null) { area_.Key(AreaEvent.KeyUp, (uint)e.KeyCode, State(e)); } }
		protected override void OnKeyPress(KeyPressEventArgs e) { base.OnKeyPress(e); if (area_ != null) { area_.Key(AreaEvent.KeyPress, e.KeyChar, 0); } }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); if (area_ != null) { area_.Raise0(AreaEvent.GotFocus); } }

		private static uint State(KeyEventArgs e)
		{
			return (e.Shift ? AreaKeyEventImpl.Shift : 0) | (e.Control ? AreaKeyEventImpl.Ctrl : 0) | (e.Alt ? AreaKeyEventImpl.Alt : 0);
		}
	}

	/// <summary>The overview windows: a window that follows an area and reports focus.</summary>
	public static unsafe class Overviews
	{
		private delegate void CallBack0();
		private sealed class OverviewWindow : Control
		{
			public IntPtr OnGotFocus_;
			public IntPtr Area;
			protected override void OnGotFocus(EventArgs e)
			{
				base.OnGotFocus(e);
				if (OnGotFocus_ != IntPtr.Zero) { Delegate d = Marshal.GetDelegateForFunctionPointer(OnGotFocus_, typeof(CallBack0)); ((CallBack0)(d as CallBack0 ?? Delegate.CreateDelegate(typeof(CallBack0), d.Target, d.Method)))(); }
			}
		}

		private static readonly Dictionary<IntPtr, OverviewWindow> windows = new Dictionary<IntPtr, OverviewWindow>();

		public static void* Create(void* parent, int x, int y, int width, int height, IntPtr onGotFocus)
		{
			OverviewWindow window = new OverviewWindow { OnGotFocus_ = onGotFocus };
			window.SetBounds(x, y, width, height);
			Control owner = Control.FromHandle(new IntPtr(parent));
			if (owner != null) { owner.Controls.Add(window); }
			window.CreateControl();
			lock (windows) { windows[window.Handle] = window; }
			return window.Handle.ToPointer();
		}

		private static OverviewWindow Find(void* handle)
		{
			lock (windows) { OverviewWindow w; return windows.TryGetValue(new IntPtr(handle), out w) ? w : null; }
		}

		public static void Attach(void* overview, IntPtr area) { OverviewWindow w = Find(overview); if (w != null) { w.Area = area; w.Invalidate(); } }
		public static void Move(void* overview, int x, int y, int width, int height) { OverviewWindow w = Find(overview); if (w != null) { w.SetBounds(x, y, width, height); } }
		public static void Destroy(void* overview)
		{
			OverviewWindow w = Find(overview);
			if (w == null) { return; }
			lock (windows) { windows.Remove(new IntPtr(overview)); }
			w.Dispose();
		}
	}

	/// <summary>Hands an area the mouse and key input a user would give its window.</summary>
	public static unsafe class Input
	{
		public static void Mouse(IntPtr area, AreaEvent message, int x, int y)
		{
			AreaState a = Exports.Find(area.ToPointer());
			if (a != null) { a.Mouse(message, x, y); }
		}

		public static void Key(IntPtr area, AreaEvent message, uint key, uint state)
		{
			AreaState a = Exports.Find(area.ToPointer());
			if (a != null) { a.Key(message, key, state); }
		}
	}
}
