// Stands in for the drawing engine's element model: every element (background, shape, text,
// image, icon, group) is a managed record behind a small native IElement block whose first int
// is the id, so the library can hold and read it as the real engine's pointer.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Draw
{
	/// <summary>Element kinds, numbered as Honeywell.Ldc.Ui.ElementTypeEnum.</summary>
	public enum ElementKind
	{
		None, Background, Line, Rect, RoundRect, Ellipse, Arc, Pie, Polyline, Group, Text, Image, Icon, IconRect,
	}

	public sealed unsafe class ElementData
	{
		public IElement* Native;
		public AreaState Owner;
		public ElementKind Kind;
		public double Left, Top, Width, Height;
		public string Path = string.Empty;
		public string Text = string.Empty;
		public string FontName = string.Empty;
		public int FontSize, Orientation, Color;
		public bool Bold, Italic;
		public uint LineColor, FillColor;
		public int LineStyle, FillStyle = 1, HatchStyle = -1;
		public double LineWidth = 1;
		public bool FillOpacity;
		public int ObjectId;
		public int Rotation;
		public bool FlipH, FlipV;
		public string UserData = string.Empty;
		public string Footer1 = string.Empty, Footer2 = string.Empty, InnerText = string.Empty, LeftImage = string.Empty;
		public byte Alpha = 255;
		public bool Visible = true, LineTransparent;
		public bool Tint, Outline, FillRect, BlinkTint, BlinkOutline, Expandbox;
		public uint TintColor, OutlineColor, FillRectColor, ExpandboxColor;
		public int ExpandboxWidth;
		/// <summary>Block name of a group, taken from the file it was loaded from.</summary>
		public string Name = string.Empty;
		public List<ElementData> Children = new List<ElementData>();

		private static readonly Dictionary<IntPtr, ElementData> all = new Dictionary<IntPtr, ElementData>();

		public ElementData(ElementKind kind, int id)
		{
			Kind = kind;
			Native = (IElement*)Marshal.AllocHGlobal(sizeof(IElement)).ToPointer();
			Native->Id = id;
			lock (all) { all[new IntPtr(Native)] = this; }
		}

		public int Id { get { return Native->Id; } }
		public bool IsIcon { get { return Kind == ElementKind.Icon || Kind == ElementKind.IconRect; } }

		public static ElementData From(IElement* element)
		{
			if (element == null) { return null; }
			lock (all) { ElementData e; return all.TryGetValue(new IntPtr(element), out e) ? e : null; }
		}

		public void Free()
		{
			lock (all) { all.Remove(new IntPtr(Native)); }
			foreach (ElementData child in Children) { child.Free(); }
			Marshal.FreeHGlobal(new IntPtr(Native));
			Native = null;
		}

		public bool Contains(double x, double y)
		{
			return x >= Left && y >= Top && x <= Left + Width && y <= Top + Height;
		}

		public void Offset(double dx, double dy)
		{
			Left += dx; Top += dy;
			foreach (ElementData child in Children) { child.Offset(dx, dy); }
		}

		public void Scale(double sx, double sy)
		{
			Left *= sx; Top *= sy; Width *= sx; Height *= sy;
			foreach (ElementData child in Children) { child.Scale(sx, sy); }
		}

		/// <summary>The field values, for undo snapshots (the native block is shared).</summary>
		public ElementData Copy()
		{
			ElementData copy = (ElementData)MemberwiseClone();
			copy.Children = new List<ElementData>(Children);
			return copy;
		}

		public void Restore(ElementData copy)
		{
			foreach (FieldInfo field in typeof(ElementData).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				field.SetValue(this, field.GetValue(copy));
			}
			Children = new List<ElementData>(copy.Children);
		}
	}
}
