// Stands in for the drawing engine's area (the native window that draws a floor plan): it keeps
// the backgrounds and elements in memory, the drawing settings, the selection and an undo/redo
// history, and calls the library back through the function pointers it registered. It renders
// nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Draw
{
	public sealed unsafe class AreaState
	{
		private delegate void CallBack0();
		private delegate void CallBack1(void* data);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool CallBack2(void* data);

		public readonly List<ElementData> Backgrounds = new List<ElementData>();
		public readonly List<ElementData> Elements = new List<ElementData>();
		public readonly List<ElementData> Selected = new List<ElementData>();
		private readonly Stack<List<ElementData>> undo_ = new Stack<List<ElementData>>();
		private readonly Stack<List<ElementData>> redo_ = new Stack<List<ElementData>>();
		private readonly IntPtr[] callbacks_ = new IntPtr[Enum.GetValues(typeof(AreaEvent)).Length];
		private int next_id_ = 1;
		private double press_x_, press_y_;

		public AreaWindow Window;
		public int Left, Top, Width, Height;
		public uint BackgroundColor = 0xFFFFFF, ForegroundColor, LineColor, FillColor = 0xFFFFFF;
		public int LineStyle, HatchStyle = -1, Tool;
		public uint FillStyle = 1;
		public double LineWidth = 1, SelectWidth = 32, Zoom = 100;
		public bool Grid, FillOpacity;
		public string FontName = "Arial";
		public double FontHeight = 10;
		public bool FontBold, FontItalic, FontUnderline, FontStrikeOut;
		public std.wstring* FontNameBuffer;

		public AreaState()
		{
			FontNameBuffer = (std.wstring*)__CbGroupOperator.@new((uint)sizeof(std.wstring));
			StringImpl.WStringAssign(FontNameBuffer, FontName);
		}

		#region elements
		public ElementData NewElement(ElementKind kind)
		{
			ElementData element = new ElementData(kind, next_id_++);
			element.Owner = this;
			element.LineColor = LineColor; element.LineStyle = LineStyle; element.LineWidth = LineWidth;
			element.FillColor = FillColor; element.FillStyle = (int)FillStyle; element.HatchStyle = HatchStyle; element.FillOpacity = FillOpacity;
			element.FontName = FontName; element.FontSize = (int)FontHeight; element.Bold = FontBold; element.Italic = FontItalic;
			return element;
		}

		/// <summary>Puts a new element on the canvas; an icon whose create callback cancels is dropped.</summary>
		public ElementData Add(ElementData element)
		{
			Remember();
			Elements.Add(element);
			if (element.IsIcon && Raise2(AreaEvent.IconCreate, element.Native))
			{
				Elements.Remove(element);
				undo_.Pop();
				return null;
			}
			Changed();
			return element;
		}

		public void Remove(ElementData element, bool delete)
		{
			if (element == null || !Elements.Contains(element)) { return; }
			Remember();
			Elements.Remove(element);
			Selected.Remove(element);
			if (delete && element.IsIcon) { Raise1(AreaEvent.IconDelete, element.Native); }
			Changed();
		}

		public IEnumerable<ElementData> Icons { get { return Elements.Where(e => e.IsIcon); } }
		public IEnumerable<ElementData> Drawing { get { return Elements.Where(e => !e.IsIcon); } }

		public ElementData HitIcon(double x, double y)
		{
			return Icons.LastOrDefault(e => e.Visible && e.Contains(x, y));
		}

		public void Clear()
		{
			Elements.Clear();
			Selected.Clear();
			undo_.Clear();
			redo_.Clear();
			Raise0(AreaEvent.SelectionChange);
		}

		/// <summary>Rescales everything so that the background extent (if any) becomes width x height.</summary>
		public void Normalize(int width, int height)
		{
			if (Backgrounds.Count == 0 || width <= 0 || height <= 0) { return; }
			double w = Backgrounds.Max(b => b.Left + b.Width), h = Backgrounds.Max(b => b.Top + b.Height);
			if (w <= 0 || h <= 0) { return; }
			Remember();
			foreach (ElementData element in Backgrounds.Concat(Elements)) { element.Scale(width / w, height / h); }
			Changed();
		}
		#endregion

		#region selection and actions
		public void Select(IEnumerable<ElementData> elements)
		{
			Selected.Clear();
			Selected.AddRange(elements);
			Raise0(AreaEvent.SelectionChange);
		}

		public void Execute(ToolActionEnum action)
		{
			switch (action)
			{
				case ToolActionEnum.TA_SELECT_ALL: Select(Elements); return;
				case ToolActionEnum.TA_SELECT_ALL_ICON: Select(Icons); return;
				case ToolActionEnum.TA_SELECT_ALL_DRAW: Select(Drawing); return;
			}
			if (Selected.Count == 0) { return; }
			Remember();
			List<ElementData> selected = Elements.Where(Selected.Contains).ToList();
			switch (action)
			{
				case ToolActionEnum.TA_GROUP:
					if (selected.Count < 2) { undo_.Pop(); return; }
					ElementData group = NewElement(ElementKind.Group);
					group.Children.AddRange(selected);
					Bound(group);
					Elements.Insert(Elements.IndexOf(selected[selected.Count - 1]) + 1, group);
					Elements.RemoveAll(selected.Contains);
					Select(new[] { group });
					break;
				case ToolActionEnum.TA_UNGROUP:
					foreach (ElementData g in selected.Where(e => e.Kind == ElementKind.Group))
					{
						Elements.InsertRange(Elements.IndexOf(g), g.Children);
						Elements.Remove(g);
					}
					Select(selected.SelectMany(e => e.Kind == ElementKind.Group ? e.Children : new List<ElementData> { e }).ToList());
					break;
				case ToolActionEnum.TA_MOVE_FRONT:
					Elements.RemoveAll(selected.Contains); Elements.AddRange(selected); break;
				case ToolActionEnum.TA_MOVE_BACK:
					Elements.RemoveAll(selected.Contains); Elements.InsertRange(0, selected); break;
				case ToolActionEnum.TA_MOVE_FORWARD:
					for (int i = Elements.Count - 2; i >= 0; i--) { if (selected.Contains(Elements[i]) && !selected.Contains(Elements[i + 1])) { Swap(i, i + 1); } }
					break;
				case ToolActionEnum.TA_MOVE_BACKWARD:
					for (int i = 1; i < Elements.Count; i++) { if (selected.Contains(Elements[i]) && !selected.Contains(Elements[i - 1])) { Swap(i, i - 1); } }
					break;
				case ToolActionEnum.TA_ROTATE_LEFT:
				case ToolActionEnum.TA_ROTATE_RIGHT:
					foreach (ElementData e in selected)
					{
						e.Rotation = (e.Rotation + (action == ToolActionEnum.TA_ROTATE_RIGHT ? 90 : 270)) % 360;
						double cx = e.Left + e.Width / 2, cy = e.Top + e.Height / 2, w = e.Width;
						e.Width = e.Height; e.Height = w; e.Left = cx - e.Width / 2; e.Top = cy - e.Height / 2;
					}
					break;
				case ToolActionEnum.TA_FLIP_HORIZONTAL: foreach (ElementData e in selected) { e.FlipH = !e.FlipH; } break;
				case ToolActionEnum.TA_FLIP_VERTICAL: foreach (ElementData e in selected) { e.FlipV = !e.FlipV; } break;
			}
			foreach (ElementData e in selected.Where(x => x.IsIcon)) { Raise1(AreaEvent.IconUpdate, e.Native); }
			Changed();
		}

		private void Swap(int a, int b)
		{
			ElementData t = Elements[a]; Elements[a] = Elements[b]; Elements[b] = t;
		}

		private static void Bound(ElementData group)
		{
			double l = group.Children.Min(e => e.Left), t = group.Children.Min(e => e.Top);
			group.Left = l; group.Top = t;
			group.Width = group.Children.Max(e => e.Left + e.Width) - l;
			group.Height = group.Children.Max(e => e.Top + e.Height) - t;
		}

		public void DeleteSelected()
		{
			List<ElementData> selected = Selected.ToList();
			if (selected.Count == 0) { return; }
			Remember();
			foreach (ElementData e in selected)
			{
				Elements.Remove(e);
				if (e.IsIcon) { Raise1(AreaEvent.IconDelete, e.Native); }
			}
			Select(Enumerable.Empty<ElementData>());
			Changed();
		}

		public int EditableMask()
		{
			int mask = 0x3FFF;
			if (Selected.Count == 0) { return 0; }
			foreach (ElementData e in Selected)
			{
				mask &= e.IsIcon ? 0 : e.Kind == ElementKind.Text ? 0x3FC1 : e.Kind == ElementKind.Line || e.Kind == ElementKind.Arc || e.Kind == ElementKind.Polyline ? 0x0007 : e.Kind == ElementKind.Image || e.Kind == ElementKind.Group ? 0 : 0x003F;
			}
			return mask;
		}
		#endregion

		#region undo and redo
		private List<ElementData> Snapshot()
		{
			List<ElementData> list = new List<ElementData>();
			foreach (ElementData e in Elements) { list.Add(e); list.Add(e.Copy()); }
			return list;
		}

		private void Remember()
		{
			undo_.Push(Snapshot());
			redo_.Clear();
		}

		private void Changed()
		{
			Raise0(AreaEvent.UndoRedoChange);
		}

		public bool CanUndo { get { return undo_.Count > 0; } }
		public bool CanRedo { get { return redo_.Count > 0; } }

		public void Undo() { Step(undo_, redo_); }
		public void Redo() { Step(redo_, undo_); }
		public void ClearUndoRedo() { undo_.Clear(); redo_.Clear(); Changed(); }

		/// <summary>Goes back to a snapshot; icons that come back are reported restored, icons that go away deleted.</summary>
		private void Step(Stack<List<ElementData>> from, Stack<List<ElementData>> to)
		{
			if (from.Count == 0) { return; }
			to.Push(Snapshot());
			List<ElementData> state = from.Pop();
			List<ElementData> before = Elements.ToList();
			Elements.Clear();
			for (int i = 0; i < state.Count; i += 2)
			{
				state[i].Restore(state[i + 1]);
				Elements.Add(state[i]);
			}
			foreach (ElementData e in Elements.Where(e => e.IsIcon && !before.Contains(e)).ToList())
			{
				if (Raise2(AreaEvent.IconRestore, e.Native)) { Elements.Remove(e); }
			}
			foreach (ElementData e in before.Where(e => e.IsIcon && !Elements.Contains(e))) { Raise1(AreaEvent.IconDelete, e.Native); }
			Selected.RemoveAll(e => !Elements.Contains(e));
			Changed();
		}
		#endregion

		#region callbacks and input
		public void SetCallback(AreaEvent ev, IntPtr function) { callbacks_[(int)ev] = function; }

		// Mono hands back the library's own delegate for a pointer it made, whose type is not
		// ours; it is then rebound to our type over the same method.
		private Delegate Callback(AreaEvent ev, Type type)
		{
			IntPtr function = callbacks_[(int)ev];
			if (function == IntPtr.Zero) { return null; }
			Delegate d = Marshal.GetDelegateForFunctionPointer(function, type);
			return d.GetType() == type ? d : Delegate.CreateDelegate(type, d.Target, d.Method);
		}

		public void Raise0(AreaEvent ev)
		{
			CallBack0 d = (CallBack0)Callback(ev, typeof(CallBack0));
			if (d != null) { d(); }
		}

		public void Raise1(AreaEvent ev, void* data)
		{
			CallBack1 d = (CallBack1)Callback(ev, typeof(CallBack1));
			if (d != null) { d(data); }
		}

		/// <summary>Returns true when the library cancels.</summary>
		public bool Raise2(AreaEvent ev, void* data)
		{
			CallBack2 d = (CallBack2)Callback(ev, typeof(CallBack2));
			return d != null && d(data);
		}

		/// <summary>
		/// A mouse message at (x, y): the icon under it is reported, the select tool selects what
		/// is hit, and a shape tool draws from the button press to its release.
		/// </summary>
		public void Mouse(AreaEvent ev, int x, int y)
		{
			AreaMouseEventData data = new AreaMouseEventData { X = x, Y = y };
			ElementData icon = HitIcon(x, y);
			if (icon != null)
			{
				data.IconId = icon.Id;
				data.IconLeft = (int)icon.Left; data.IconTop = (int)icon.Top;
				data.IconRight = (int)(icon.Left + icon.Width); data.IconBottom = (int)(icon.Top + icon.Height);
			}
			if (ev == AreaEvent.MouseLButtonDown)
			{
				press_x_ = x; press_y_ = y;
				if (Tool == 1)
				{
					ElementData hit = Elements.LastOrDefault(e => e.Visible && e.Contains(x, y));
					Select(hit == null ? Enumerable.Empty<ElementData>() : new[] { hit });
				}
			}
			else if (ev == AreaEvent.MouseLButtonUp && Tool >= 2 && Tool <= 8)
			{
				ElementKind[] kinds = { ElementKind.Line, ElementKind.Rect, ElementKind.RoundRect, ElementKind.Ellipse, ElementKind.Arc, ElementKind.Pie, ElementKind.Polyline };
				ElementData shape = NewElement(kinds[Tool - 2]);
				shape.Left = Math.Min(press_x_, x); shape.Top = Math.Min(press_y_, y);
				shape.Width = Math.Abs(x - press_x_); shape.Height = Math.Abs(y - press_y_);
				Add(shape);
			}
			Raise1(ev, &data);
		}

		public void Key(AreaEvent ev, uint key, uint state)
		{
			AreaKeyEventData data = new AreaKeyEventData { Key = key, State = state };
			Raise1(ev, &data);
		}
		#endregion
	}
}
