// Stands in for the drawing engine's file format: a plain UTF-8 text file, one element a line
// (nesting depth, kind, rectangle, then name=value pairs), read back by CreateImage and Extract.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Draw
{
	public static unsafe class DrawFile
	{
		private const string Header = "DRAW 1";

		public static bool IsDrawing(string path)
		{
			using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
			{
				return reader.ReadLine() == Header;
			}
		}

		public static void Save(AreaState area, string path)
		{
			StringBuilder text = new StringBuilder(Header).Append('\n');
			foreach (ElementData e in area.Elements) { Write(text, e, 0); }
			File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
		}

		private static void Write(StringBuilder text, ElementData e, int depth)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			text.Append(depth).Append('\t').Append(e.Kind).Append('\t')
				.Append(e.Left.ToString("R", c)).Append('\t').Append(e.Top.ToString("R", c)).Append('\t')
				.Append(e.Width.ToString("R", c)).Append('\t').Append(e.Height.ToString("R", c));
			foreach (KeyValuePair<string, string> p in Properties(e)) { text.Append('\t').Append(p.Key).Append('=').Append(Escape(p.Value)); }
			text.Append('\n');
			foreach (ElementData child in e.Children) { Write(text, child, depth + 1); }
		}

		private static IEnumerable<KeyValuePair<string, string>> Properties(ElementData e)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			Func<string, object, KeyValuePair<string, string>> p = (k, v) => new KeyValuePair<string, string>(k, Convert.ToString(v, c));
			yield return p("path", e.Path); yield return p("text", e.Text); yield return p("name", e.Name);
			yield return p("font", e.FontName); yield return p("size", e.FontSize); yield return p("orientation", e.Orientation);
			yield return p("color", e.Color); yield return p("bold", e.Bold); yield return p("italic", e.Italic);
			yield return p("lineColor", e.LineColor); yield return p("lineStyle", e.LineStyle); yield return p("lineWidth", e.LineWidth.ToString("R", c));
			yield return p("fillColor", e.FillColor); yield return p("fillStyle", e.FillStyle); yield return p("hatch", e.HatchStyle);
			yield return p("fillOpacity", e.FillOpacity); yield return p("objectId", e.ObjectId); yield return p("rotation", e.Rotation);
			yield return p("flipH", e.FlipH); yield return p("flipV", e.FlipV); yield return p("userData", e.UserData);
		}

		private static void Set(ElementData e, string key, string v)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			switch (key)
			{
				case "path": e.Path = v; break;
				case "text": e.Text = v; break;
				case "name": e.Name = v; break;
				case "font": e.FontName = v; break;
				case "size": e.FontSize = int.Parse(v, c); break;
				case "orientation": e.Orientation = int.Parse(v, c); break;
				case "color": e.Color = int.Parse(v, c); break;
				case "bold": e.Bold = bool.Parse(v); break;
				case "italic": e.Italic = bool.Parse(v); break;
				case "lineColor": e.LineColor = uint.Parse(v, c); break;
				case "lineStyle": e.LineStyle = int.Parse(v, c); break;
				case "lineWidth": e.LineWidth = double.Parse(v, c); break;
				case "fillColor": e.FillColor = uint.Parse(v, c); break;
				case "fillStyle": e.FillStyle = int.Parse(v, c); break;
				case "hatch": e.HatchStyle = int.Parse(v, c); break;
				case "fillOpacity": e.FillOpacity = bool.Parse(v); break;
				case "objectId": e.ObjectId = int.Parse(v, c); break;
				case "rotation": e.Rotation = int.Parse(v, c); break;
				case "flipH": e.FlipH = bool.Parse(v); break;
				case "flipV": e.FlipV = bool.Parse(v); break;
				case "userData": e.UserData = v; break;
			}
		}

		/// <summary>Reads the top-level elements of a drawing file (with their groups' children); they get new ids in the area.</summary>
		public static List<ElementData> Load(AreaState area, string path)
		{
			List<ElementData> top = new List<ElementData>();
			List<ElementData> parents = new List<ElementData>();
			CultureInfo c = CultureInfo.InvariantCulture;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8).Skip(1))
			{
				if (line.Length == 0) { continue; }
				string[] f = line.Split('\t');
				int depth = int.Parse(f[0], c);
				ElementData e = area == null ? new ElementData((ElementKind)Enum.Parse(typeof(ElementKind), f[1]), 0) : area.NewElement((ElementKind)Enum.Parse(typeof(ElementKind), f[1]));
				e.Left = double.Parse(f[2], c); e.Top = double.Parse(f[3], c); e.Width = double.Parse(f[4], c); e.Height = double.Parse(f[5], c);
				for (int i = 6; i < f.Length; i++)
				{
					int eq = f[i].IndexOf('=');
					Set(e, f[i].Substring(0, eq), Unescape(f[i].Substring(eq + 1)));
				}
				if (depth == 0) { top.Add(e); } else { parents[depth - 1].Children.Add(e); }
				if (parents.Count > depth) { parents.RemoveRange(depth, parents.Count - depth); }
				parents.Add(e);
			}
			return top;
		}

		public static int Extract(string fileName, ExtractCriteria** criteria, int criteriaCount, ExtractMatch** matches, int capacity)
		{
			if (!File.Exists(fileName) || !IsDrawing(fileName)) { return 0; }
			List<ElementData> loaded = Load(null, fileName);
			int found = 0;
			Action<ElementData, string> visit = null;
			visit = (e, block) =>
			{
				if (e.Kind == ElementKind.Text || e.IsIcon)
				{
					for (int i = 0; i < criteriaCount; i++)
					{
						if (!Regex.IsMatch(e.Text, StringImpl.WStringRead(&criteria[i]->RegEx))) { continue; }
						if (found < capacity)
						{
							ExtractMatch* m = matches[found];
							m->CriteriaId = criteria[i]->Id;
							StringImpl.WStringAssign(&m->BlockName, block);
							StringImpl.WStringAssign(&m->BlockTag, e.IsIcon ? "CAPTION" : "TEXT");
							StringImpl.WStringAssign(&m->MatchText, e.Text);
							m->X = e.Left; m->Y = e.Top; m->Width = e.Width; m->Height = e.Height;
						}
						found++;
					}
				}
				foreach (ElementData child in e.Children) { visit(child, e.Name); }
			};
			foreach (ElementData e in loaded) { visit(e, string.Empty); }
			foreach (ElementData e in loaded) { e.Free(); }
			return found;
		}

		private static string Escape(string v)
		{
			return v.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string v)
		{
			StringBuilder s = new StringBuilder();
			for (int i = 0; i < v.Length; i++)
			{
				if (v[i] == '\\' && i + 1 < v.Length)
				{
					char n = v[++i];
					s.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else { s.Append(v[i]); }
			}
			return s.ToString();
		}
	}
}
