// Stands in for the drawing engine's exported functions (area_*, element_*, icon_*, extract_*)
// that Honeywell.Ldc.Ui.Draw, Element and Icon call. An area handle is the engine's window
// handle when it was created inside a window, otherwise a handle of its own; every function
// looks the area up by it and does nothing for an unknown one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Draw
{
	public static unsafe class Exports
	{
		private static readonly Dictionary<IntPtr, AreaState> areas = new Dictionary<IntPtr, AreaState>();

		public static AreaState Find(void* area)
		{
			lock (areas) { AreaState state; return areas.TryGetValue(new IntPtr(area), out state) ? state : null; }
		}

		#region memory
		public static void* new_(uint size) { return __CbGroupOperator.@new(size); }
		public static void delete_(void* p) { if (p != null) { Marshal.FreeHGlobal(new IntPtr(p)); } }
		#endregion

		#region area life
		/// <summary>Creates an area; with a parent window the area gets a child window in it.</summary>
		public static void area_create(AreaProxy* proxy, void* parent, int left, int top, int width, int height)
		{
			AreaState state = new AreaState { Left = left, Top = top, Width = width, Height = height };
			IntPtr key;
			if (parent != null)
			{
				state.Window = AreaWindow.Create(state, new IntPtr(parent), left, top, width, height);
				key = state.Window.Handle;
			}
			else
			{
				key = Marshal.AllocHGlobal(1);
			}
			lock (areas) { areas[key] = state; }
			proxy->proxy = key.ToPointer();
		}

		public static void area_callback(void* area, AreaEvent ev, IntPtr function) { AreaState a = Find(area); if (a != null) { a.SetCallback(ev, function); } }

		public static void area_destroy(AreaProxy* proxy)
		{
			AreaState a = Find(proxy->proxy);
			if (a == null) { return; }
			lock (areas) { areas.Remove(new IntPtr(proxy->proxy)); }
			foreach (ElementData e in a.Backgrounds.Concat(a.Elements)) { e.Free(); }
			if (a.Window != null) { a.Window.Dispose(); } else { Marshal.FreeHGlobal(new IntPtr(proxy->proxy)); }
			proxy->proxy = null;
		}
		#endregion

		#region area
		/// <summary>The stand-in renders nothing, so printing draws nothing.</summary>
		public static void area_print(void* area, void* hdc, int left, int top, int width, int height, bool saveToner) { }
		public static void area_update(void* area, int flags) { AreaState a = Find(area); if (a != null && a.Window != null) { a.Window.Invalidate(); } }
		public static void area_move(void* area, int left, int top, int width, int height)
		{
			AreaState a = Find(area);
			if (a == null) { return; }
			a.Left = left; a.Top = top; a.Width = width; a.Height = height;
			if (a.Window != null) { a.Window.SetBounds(left, top, width, height); }
		}
		public static int area_width(void* area) { AreaState a = Find(area); return a == null ? 0 : a.Width; }
		public static int area_height(void* area) { AreaState a = Find(area); return a == null ? 0 : a.Height; }
		/// <summary>The stand-in reads no DWG, so there is never a DWG to export.</summary>
		public static bool area_can_export_dwg(void* area) { return false; }
		public static bool convert_dwg_to_dxf(string dwgDirectory, string dxfDirectory) { return false; }
		public static void area_clear(void* area) { AreaState a = Find(area); if (a != null) { a.Clear(); } }
		public static void area_clear_background(void* area) { AreaState a = Find(area); if (a != null) { a.Backgrounds.Clear(); } }
		public static void area_save(void* area, string path) { AreaState a = Find(area); if (a != null) { DrawFile.Save(a, path); } }
		/// <summary>No metafile is rendered: the plain drawing file is written under the given name.</summary>
		public static void area_save_wmf(void* area, string path, int width, int height) { area_save(area, path); }

		public static IElement* area_create_background(void* area, string path, double width, double height, bool center)
		{
			AreaState a = Find(area);
			if (a == null || !File.Exists(path)) { return null; }
			ElementData background = a.NewElement(ElementKind.Background);
			background.Path = path;
			SizeOf(path, ref width, ref height);
			background.Width = width; background.Height = height;
			if (center && a.Width > width) { background.Left = (a.Width - width) / 2; }
			if (center && a.Height > height) { background.Top = (a.Height - height) / 2; }
			a.Backgrounds.Add(background);
			return background.Native;
		}

		/// <summary>A drawing file saved by the engine is loaded (as one group unless ungroup); any other file is an image element.</summary>
		public static IElement* area_create_image(void* area, string path, double width, double height, bool ungroup)
		{
			AreaState a = Find(area);
			if (a == null || !File.Exists(path)) { return null; }
			if (DrawFile.IsDrawing(path))
			{
				List<ElementData> loaded = DrawFile.Load(a, path);
				if (ungroup)
				{
					foreach (ElementData e in loaded) { a.Add(e); }
					return loaded.Count > 0 ? loaded[0].Native : null;
				}
				ElementData group = a.NewElement(ElementKind.Group);
				group.Name = Path.GetFileNameWithoutExtension(path);
				group.Children.AddRange(loaded);
				if (loaded.Count > 0)
				{
					group.Left = loaded.Min(e => e.Left); group.Top = loaded.Min(e => e.Top);
					group.Width = loaded.Max(e => e.Left + e.Width) - group.Left; group.Height = loaded.Max(e => e.Top + e.Height) - group.Top;
				}
				return a.Add(group).Native;
			}
			ElementData image = a.NewElement(ElementKind.Image);
			image.Path = path;
			SizeOf(path, ref width, ref height);
			image.Width = width; image.Height = height;
			return a.Add(image).Native;
		}

		public static IElement* area_create_text(void* area, string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, bool bold, bool italic)
		{
			AreaState a = Find(area);
			if (a == null) { return null; }
			ElementData e = a.NewElement(ElementKind.Text);
			e.Text = text ?? string.Empty; e.Left = left; e.Top = top; e.Width = width; e.Height = height;
			e.Color = color; e.FontSize = fontSize; e.FontName = fontName ?? string.Empty; e.Orientation = orientation; e.Bold = bold; e.Italic = italic;
			return a.Add(e).Native;
		}

		/// <summary>An icon with a caption/image (ET_ICON) or a plain icon rectangle (ET_ICON_RECT); null when the create callback cancels.</summary>
		public static IElement* area_create_icon(void* area, bool rectangle, string caption, string imagePath, double left, double top, double width, double height)
		{
			AreaState a = Find(area);
			if (a == null) { return null; }
			ElementData e = a.NewElement(rectangle ? ElementKind.IconRect : ElementKind.Icon);
			e.Text = caption ?? string.Empty; e.Path = imagePath ?? string.Empty;
			e.Left = left; e.Top = top;
			e.Width = width > 0 ? width : a.SelectWidth; e.Height = height > 0 ? height : e.Width;
			ElementData added = a.Add(e);
			return added == null ? null : added.Native;
		}

		private static void SizeOf(string path, ref double width, ref double height)
		{
			if (width > 0 && height > 0) { return; }
			double w = 0, h = 0;
			try { using (Image image = Image.FromFile(path)) { w = image.Width; h = image.Height; } } catch (Exception) { }
			if (width <= 0 && height <= 0) { width = w; height = h; }
			else if (height <= 0) { height = w > 0 ? width * h / w : width; }
			else { width = h > 0 ? height * w / h : height; }
		}

		public static void area_add_element(void* area, IElement* element) { AreaState a = Find(area); ElementData e = ElementData.From(element); if (a != null && e != null && !a.Elements.Contains(e)) { a.Add(e); } }
		public static void area_remove_element(void* area, IElement* element) { AreaState a = Find(area); if (a != null) { a.Remove(ElementData.From(element), true); } }
		public static void area_zoom_in(void* area) { AreaState a = Find(area); if (a != null) { a.Zoom *= 1.25; } }
		public static void area_zoom_out(void* area) { AreaState a = Find(area); if (a != null) { a.Zoom /= 1.25; } }
		public static void area_zoom_full(void* area) { AreaState a = Find(area); if (a != null) { a.Zoom = 100; } }
		public static void area_zoom_icon(void* area, IElement* icon, double scalePercent)
		{
			AreaState a = Find(area);
			ElementData e = ElementData.From(icon);
			if (a == null || e == null) { return; }
			if (scalePercent > 0) { a.Zoom = scalePercent; }
			a.Select(new[] { e });
		}
		public static void area_bring_selected_into_view(void* area) { }
		public static void area_animation_reset(void* area) { AreaState a = Find(area); if (a != null) { foreach (ElementData e in a.Icons) { e.BlinkTint = false; e.BlinkOutline = false; } } }
		public static void area_execute_action(void* area, ToolActionEnum action, int flags) { AreaState a = Find(area); if (a != null) { a.Execute(action); } }
		public static void area_normalize(void* area, int width, int height) { AreaState a = Find(area); if (a != null) { a.Normalize(width, height); } }
		public static void area_undo(void* area) { AreaState a = Find(area); if (a != null) { a.Undo(); } }
		public static bool area_can_undo(void* area) { AreaState a = Find(area); return a != null && a.CanUndo; }
		public static void area_redo(void* area) { AreaState a = Find(area); if (a != null) { a.Redo(); } }
		public static bool area_can_redo(void* area) { AreaState a = Find(area); return a != null && a.CanRedo; }
		public static void area_clear_undo_redo(void* area) { AreaState a = Find(area); if (a != null) { a.ClearUndoRedo(); } }
		public static void area_post_initialize(void* area) { area_update(area, 0); }
		public static void area_set_select_width(void* area, double width) { AreaState a = Find(area); if (a != null) { a.SelectWidth = width; } }
		public static void area_select_element_delete(void* area) { AreaState a = Find(area); if (a != null) { a.DeleteSelected(); } }

		public static IElement* area_get_element(void* area, uint index) { AreaState a = Find(area); return a == null ? null : At(a.Elements, index); }
		public static IElement* area_get_draw_element(void* area, uint index) { AreaState a = Find(area); return a == null ? null : At(a.Drawing, index); }
		public static IElement* area_get_selected_element(void* area, uint index) { AreaState a = Find(area); return a == null ? null : At(a.Selected, index); }
		public static IElement* area_get_background(void* area, uint index) { AreaState a = Find(area); return a == null ? null : At(a.Backgrounds, index); }
		public static IElement* area_get_icon(void* area, uint index) { AreaState a = Find(area); return a == null ? null : At(a.Icons, index); }
		private static IElement* At(IEnumerable<ElementData> list, uint index) { ElementData e = list.ElementAtOrDefault((int)index); return e == null ? null : e.Native; }

		/// <summary>True where no visible element covers the point.</summary>
		public static bool area_is_point_inside_transparent_area(void* area, double x, double y)
		{
			AreaState a = Find(area);
			return a != null && !a.Elements.Any(e => e.Visible && e.Contains(x, y));
		}
		#endregion

		#region area settings
		public static uint area_background_color(void* area) { AreaState a = Find(area); return a == null ? 0 : a.BackgroundColor; }
		public static void area_background_color2(void* area, uint value) { AreaState a = Find(area); if (a != null) { a.BackgroundColor = value; } }
		public static uint area_foreground_color(void* area) { AreaState a = Find(area); return a == null ? 0 : a.ForegroundColor; }
		public static void area_foreground_color2(void* area, uint value) { AreaState a = Find(area); if (a != null) { a.ForegroundColor = value; } }
		public static uint area_element_count(void* area) { AreaState a = Find(area); return a == null ? 0 : (uint)a.Elements.Count; }
		public static uint area_background_count(void* area) { AreaState a = Find(area); return a == null ? 0 : (uint)a.Backgrounds.Count; }
		public static uint area_draw_element_count(void* area) { AreaState a = Find(area); return a == null ? 0 : (uint)a.Drawing.Count(); }
		public static uint area_icon_count(void* area) { AreaState a = Find(area); return a == null ? 0 : (uint)a.Icons.Count(); }
		public static uint area_selected_element_count(void* area) { AreaState a = Find(area); return a == null ? 0 : (uint)a.Selected.Count; }
		public static bool area_is_icon_selected(void* area) { AreaState a = Find(area); return a != null && a.Selected.Any(e => e.IsIcon); }
		public static int area_selected_combined_editable_property_mask(void* area) { AreaState a = Find(area); return a == null ? 0 : a.EditableMask(); }
		public static int area_tool(void* area) { AreaState a = Find(area); return a == null ? 0 : a.Tool; }
		public static void area_tool2(void* area, int value) { AreaState a = Find(area); if (a != null) { a.Tool = value; } }
		public static bool area_grid(void* area) { AreaState a = Find(area); return a != null && a.Grid; }
		public static void area_grid2(void* area, bool value) { AreaState a = Find(area); if (a != null) { a.Grid = value; } }
		public static uint area_line_color(void* area) { AreaState a = Find(area); return a == null ? 0 : a.LineColor; }
		public static void area_line_color2(void* area, uint value) { AreaState a = Find(area); if (a != null) { a.LineColor = value; } }
		public static int area_line_style(void* area) { AreaState a = Find(area); return a == null ? 0 : a.LineStyle; }
		public static void area_line_style2(void* area, int value) { AreaState a = Find(area); if (a != null) { a.LineStyle = value; } }
		public static double area_line_width(void* area) { AreaState a = Find(area); return a == null ? 0 : a.LineWidth; }
		public static void area_line_width2(void* area, double value) { AreaState a = Find(area); if (a != null) { a.LineWidth = value; } }
		public static uint area_fill_color(void* area) { AreaState a = Find(area); return a == null ? 0 : a.FillColor; }
		public static void area_fill_color2(void* area, uint value) { AreaState a = Find(area); if (a != null) { a.FillColor = value; } }
		public static bool area_fill_opacity(void* area) { AreaState a = Find(area); return a != null && a.FillOpacity; }
		public static void area_fill_opacity2(void* area, bool value) { AreaState a = Find(area); if (a != null) { a.FillOpacity = value; } }
		public static uint area_fill_style(void* area) { AreaState a = Find(area); return a == null ? 0 : a.FillStyle; }
		public static void area_fill_style2(void* area, uint value) { AreaState a = Find(area); if (a != null) { a.FillStyle = value; } }
		public static int area_hatch_style(void* area) { AreaState a = Find(area); return a == null ? -1 : a.HatchStyle; }
		public static void area_hatch_style2(void* area, int value) { AreaState a = Find(area); if (a != null) { a.HatchStyle = value; } }
		public static std.wstring* area_font_name(void* area) { AreaState a = Find(area); return a == null ? null : a.FontNameBuffer; }
		public static void area_font_name2(void* area, string value) { AreaState a = Find(area); if (a != null) { a.FontName = value ?? string.Empty; StringImpl.WStringAssign(a.FontNameBuffer, a.FontName); } }
		public static double area_font_height(void* area) { AreaState a = Find(area); return a == null ? 0 : a.FontHeight; }
		public static void area_font_height2(void* area, double value) { AreaState a = Find(area); if (a != null) { a.FontHeight = value; } }
		public static bool area_font_bold(void* area) { AreaState a = Find(area); return a != null && a.FontBold; }
		public static void area_font_bold2(void* area, bool value) { AreaState a = Find(area); if (a != null) { a.FontBold = value; } }
		public static bool area_font_italic(void* area) { AreaState a = Find(area); return a != null && a.FontItalic; }
		public static void area_font_italic2(void* area, bool value) { AreaState a = Find(area); if (a != null) { a.FontItalic = value; } }
		public static bool area_font_underline(void* area) { AreaState a = Find(area); return a != null && a.FontUnderline; }
		public static void area_font_underline2(void* area, bool value) { AreaState a = Find(area); if (a != null) { a.FontUnderline = value; } }
		public static bool area_font_strike_out(void* area) { AreaState a = Find(area); return a != null && a.FontStrikeOut; }
		public static void area_font_strike_out2(void* area, bool value) { AreaState a = Find(area); if (a != null) { a.FontStrikeOut = value; } }
		#endregion

		#region element and icon
		private static ElementData E(IElement* element) { return ElementData.From(element) ?? new ElementData(ElementKind.None, 0); }
		public static int element_type(IElement* element) { ElementData e = ElementData.From(element); return e == null ? 0 : (int)e.Kind; }
		public static bool element_fill_opacity(IElement* element) { return E(element).FillOpacity; }
		public static uint element_fill_color(IElement* element) { return E(element).FillColor; }
		public static int element_hatch_style(IElement* element) { return E(element).HatchStyle; }
		public static int element_object_id(IElement* element) { return E(element).ObjectId; }
		/// <summary>Adds the element to the area's selection, or takes it out.</summary>
		public static void element_select(IElement* element, bool select)
		{
			ElementData e = ElementData.From(element);
			if (e == null || e.Owner == null) { return; }
			e.Owner.Select(e.Owner.Selected.Where(x => x != e).Concat(select ? new[] { e } : new ElementData[0]).ToList());
		}
		public static double icon_left(IElement* icon) { return E(icon).Left; }
		public static void icon_left2(IElement* icon, double value) { E(icon).Left = value; }
		public static double icon_top(IElement* icon) { return E(icon).Top; }
		public static void icon_top2(IElement* icon, double value) { E(icon).Top = value; }
		public static double icon_width(IElement* icon) { return E(icon).Width; }
		public static void icon_width2(IElement* icon, double value) { E(icon).Width = value; }
		public static double icon_height(IElement* icon) { return E(icon).Height; }
		public static void icon_height2(IElement* icon, double value) { E(icon).Height = value; }
		public static string icon_user_data(IElement* icon) { return E(icon).UserData; }
		public static void icon_user_data2(IElement* icon, string value) { E(icon).UserData = value ?? string.Empty; }
		public static string icon_caption(IElement* icon) { return E(icon).Text; }
		public static void icon_caption2(IElement* icon, string value) { E(icon).Text = value ?? string.Empty; }
		public static string icon_image(IElement* icon) { return E(icon).Path; }
		public static void icon_image2(IElement* icon, string value) { E(icon).Path = value ?? string.Empty; }
		public static string icon_left_image(IElement* icon) { return E(icon).LeftImage; }
		public static void icon_left_image2(IElement* icon, string value) { E(icon).LeftImage = value ?? string.Empty; }
		public static string icon_footer1(IElement* icon) { return E(icon).Footer1; }
		public static void icon_footer1_2(IElement* icon, string value) { E(icon).Footer1 = value ?? string.Empty; }
		public static string icon_footer2(IElement* icon) { return E(icon).Footer2; }
		public static void icon_footer2_2(IElement* icon, string value) { E(icon).Footer2 = value ?? string.Empty; }
		public static string icon_inner_text(IElement* icon) { return E(icon).InnerText; }
		public static void icon_inner_text2(IElement* icon, string value) { E(icon).InnerText = value ?? string.Empty; }
		public static uint icon_line_color(IElement* icon) { return E(icon).LineColor; }
		public static void icon_line_color2(IElement* icon, uint value) { E(icon).LineColor = value; }
		public static bool icon_line_transparent(IElement* icon) { return E(icon).LineTransparent; }
		public static void icon_line_transparent2(IElement* icon, bool value) { E(icon).LineTransparent = value; }
		public static byte icon_alpha(IElement* icon) { return E(icon).Alpha; }
		public static void icon_alpha2(IElement* icon, byte value) { E(icon).Alpha = value; }
		public static bool icon_visible(IElement* icon) { return E(icon).Visible; }
		public static void icon_visible2(IElement* icon, bool value) { E(icon).Visible = value; }
		public static void icon_set_tint(IElement* icon, bool enabled, uint color) { ElementData e = E(icon); e.Tint = enabled; e.TintColor = color; }
		public static void icon_set_outline(IElement* icon, bool enabled, uint color) { ElementData e = E(icon); e.Outline = enabled; e.OutlineColor = color; }
		public static void icon_set_fill_rect(IElement* icon, bool enabled, uint color) { ElementData e = E(icon); e.FillRect = enabled; e.FillRectColor = color; }
		public static void icon_set_blink_tint(IElement* icon, bool blink) { E(icon).BlinkTint = blink; }
		public static void icon_set_blink_outline(IElement* icon, bool blink) { E(icon).BlinkOutline = blink; }
		public static void icon_set_expandbox(IElement* icon, bool enabled, uint color, int width) { ElementData e = E(icon); e.Expandbox = enabled; e.ExpandboxColor = color; e.ExpandboxWidth = width; }
		public static void icon_select(IElement* icon) { ElementData e = ElementData.From(icon); if (e != null && e.Owner != null) { e.Owner.Select(new[] { e }); } }
		#endregion

		#region extraction
		/// <summary>
		/// Reads a drawing file and matches every text element and icon caption in it against each
		/// criteria's regular expression; the matches are filled into ExtractMatch blocks.
		/// </summary>
		public static int extract(string fileName, ExtractCriteria** criteria, int criteriaCount, ExtractMatch** matches, int matchCapacity)
		{
			return DrawFile.Extract(fileName, criteria, criteriaCount, matches, matchCapacity);
		}
		#endregion
	}
}
