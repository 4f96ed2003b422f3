// Stands in for the native structs and helpers of the drawing engine that Honeywell.Ldc.Ui.Draw
// reads in place: AreaProxy, OverviewProxy, Draw.Area/Window/OverviewBase, Draw.IElement, the
// mouse and key event data, the extraction structs, the MSVC std::wstring layout and the small
// runtime helpers (Platform, NativeModule, __CbGroupOperator, StringImpl ...). Layouts keep the
// sizes the library allocates (ExtractCriteria 28 bytes, ExtractMatch 112, wstring 24).
using System;
using System.Runtime.InteropServices;

/// <summary>Holds the engine's area handle; the library keeps a pointer to it.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct AreaProxy
{
	public void* proxy;
}

/// <summary>Holds the overview window handle (8 bytes, as Overview frees it).</summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
public unsafe struct OverviewProxy
{
	public void* window;
}

/// <summary>Allocation and construction of the overview proxy.</summary>
public static unsafe class Platform
{
	public static void* allocate(uint size) { return Marshal.AllocHGlobal((int)Math.Max(size, (uint)sizeof(OverviewProxy))).ToPointer(); }
	public static void deallocate(void* p, uint size) { if (p != null) { Marshal.FreeHGlobal(new IntPtr(p)); } }
	public static void construct(OverviewProxy* proxy, void* parent, int x, int y, int width, int height, IntPtr onGotFocus)
	{
		proxy->window = Draw.Overviews.Create(parent, x, y, width, height, onGotFocus);
	}
	public static void attach(OverviewProxy* proxy, IntPtr area) { Draw.Overviews.Attach(proxy->window, area); }
	public static void destruct(OverviewProxy* proxy) { Draw.Overviews.Destroy(proxy->window); proxy->window = null; }
}

/// <summary>Module-level functions: the WinForms overview window and exception_ptr helpers.</summary>
public static unsafe class NativeModule
{
	public static Draw.OverviewBase* NewObject(void* parent, int x, int y, int width, int height)
	{
		return (Draw.OverviewBase*)Draw.Overviews.Create(parent, x, y, width, height, IntPtr.Zero);
	}
	public static void ResizeObject(Draw.Window* window, int x, int y, int width, int height) { Draw.Overviews.Move(window, x, y, width, height); }
	public static void DeleteObject(Draw.OverviewBase* overview) { Draw.Overviews.Destroy(overview); }
	public static void __ExceptionPtrCopy(void* dest, void* src) { Buffer.MemoryCopy(src, dest, 8, 8); }
	public static void __ExceptionPtrDestroy(void* p) { *(long*)p = 0; }
}

namespace std
{
	/// <summary>MSVC std::wstring (x86 layout): 8 inline chars or a heap pointer, size, capacity.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	public unsafe struct wstring
	{
		[FieldOffset(0)] public Bx_t Bx;
		[FieldOffset(16)] public uint _Mysize;
		[FieldOffset(20)] public uint _Myres;
		/// <summary>Same field as _Myres, under the short name Draw.AreaFontName reads.</summary>
		[FieldOffset(20)] public uint Res;

		[StructLayout(LayoutKind.Explicit, Size = 16)]
		public struct Bx_t
		{
			[FieldOffset(0)] public fixed char Buf[8];
			[FieldOffset(0)] public char* Ptr;
		}
	}
}

namespace Draw
{
	/// <summary>The area object; the library only casts to it.</summary>
	public struct Area { }
	/// <summary>A native window; the library only casts to it.</summary>
	public struct Window { }
	/// <summary>The WinForms overview object.</summary>
	public struct OverviewBase { }

	/// <summary>Element header: the id is the first int.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IElement
	{
		public int Id;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct AreaMouseEventData
	{
		public int X;
		public int Y;
		public int IconId;
		public int IconLeft;
		public int IconTop;
		public int IconRight;
		public int IconBottom;
		public int IsIconsInsideFreeShape;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct AreaKeyEventData
	{
		public uint Key;
		public uint State;
	}

	/// <summary>Modifier bits of AreaKeyEventData.State (the MK_ values of Windows).</summary>
	public static unsafe class AreaKeyEventImpl
	{
		public const uint Shift = 0x0004, Ctrl = 0x0008, Alt = 0x0020;
		public static bool IsShift(AreaKeyEventData* data) { return (data->State & Shift) != 0; }
		public static bool IsCtrl(AreaKeyEventData* data) { return (data->State & Ctrl) != 0; }
		public static bool IsAlt(AreaKeyEventData* data) { return (data->State & Alt) != 0; }
	}

	public enum ToolActionEnum
	{
		TA_GROUP,
		TA_UNGROUP,
		TA_MOVE_FRONT,
		TA_MOVE_FORWARD,
		TA_MOVE_BACK,
		TA_MOVE_BACKWARD,
		TA_ROTATE_LEFT,
		TA_ROTATE_RIGHT,
		TA_FLIP_HORIZONTAL,
		TA_FLIP_VERTICAL,
		TA_SELECT_ALL_ICON,
		TA_SELECT_ALL_DRAW,
		TA_SELECT_ALL,
	}

	/// <summary>The callbacks an area calls back through.</summary>
	public enum AreaEvent
	{
		IconCreate, IconUpdate, IconDelete, IconRestore,
		MouseEnter, MouseExit,
		MouseLButtonDown, MouseLButtonUp, MouseLButtonDblClick,
		MouseRButtonDown, MouseRButtonUp, MouseRButtonDblClick,
		MouseMButtonDown, MouseMButtonUp, MouseMButtonDblClick,
		KeyDown, KeyUp, KeyPress,
		SelectionChange, UndoRedoChange, GotFocus,
	}

	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public struct ExtractCriteria
	{
		[FieldOffset(0)] public int Id;
		[FieldOffset(4)] public std.wstring RegEx;
	}

	[StructLayout(LayoutKind.Explicit, Size = 112)]
	public struct ExtractMatch
	{
		[FieldOffset(0)] public int CriteriaId;
		[FieldOffset(4)] public std.wstring BlockName;
		[FieldOffset(28)] public std.wstring BlockTag;
		[FieldOffset(52)] public std.wstring MatchText;
		[FieldOffset(80)] public double X;
		[FieldOffset(88)] public double Y;
		[FieldOffset(96)] public double Width;
		[FieldOffset(104)] public double Height;
	}

	/// <summary>operator new / delete of the engine.</summary>
	public static unsafe class __CbGroupOperator
	{
		public static void* @new(uint size)
		{
			void* p = Marshal.AllocHGlobal((int)size).ToPointer();
			for (uint i = 0; i < size; i++) { ((byte*)p)[i] = 0; }
			return p;
		}
		public static void delete(void* p, uint size) { if (p != null) { Marshal.FreeHGlobal(new IntPtr(p)); } }
	}

	/// <summary>std::wstring construction, assignment and reading.</summary>
	public static unsafe class StringImpl
	{
		public static void WStringInit(std.wstring* s)
		{
			*s = default(std.wstring);
			s->_Myres = 7;
		}
		public static void WStringAssign(std.wstring* s, string value)
		{
			WStringFree(s);
			value = value ?? string.Empty;
			s->_Mysize = (uint)value.Length;
			if (value.Length < 8)
			{
				s->_Myres = 7;
				char* buf = (char*)&s->Bx;
				for (int i = 0; i < value.Length; i++) { buf[i] = value[i]; }
				buf[value.Length] = '\0';
			}
			else
			{
				s->_Myres = (uint)value.Length;
				s->Bx.Ptr = (char*)Marshal.StringToHGlobalUni(value).ToPointer();
			}
		}
		public static string WStringRead(std.wstring* s)
		{
			return new string(s->_Myres >= 8 ? s->Bx.Ptr : (char*)&s->Bx);
		}
		public static void WStringFree(std.wstring* s)
		{
			if (s->_Myres >= 8 && s->Bx.Ptr != null) { Marshal.FreeHGlobal(new IntPtr(s->Bx.Ptr)); }
			WStringInit(s);
		}
	}

	public static unsafe class ExtractMatchImpl
	{
		public static ExtractMatch* ExtractMatchInit(ExtractMatch* match)
		{
			StringImpl.WStringInit(&match->BlockName);
			StringImpl.WStringInit(&match->BlockTag);
			StringImpl.WStringInit(&match->MatchText);
			return match;
		}
		public static void ExtractMatchClear(ExtractMatch* match)
		{
			StringImpl.WStringFree(&match->BlockName);
			StringImpl.WStringFree(&match->BlockTag);
			StringImpl.WStringFree(&match->MatchText);
		}
	}
}
