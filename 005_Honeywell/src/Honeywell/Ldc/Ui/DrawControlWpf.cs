/*
 * Wraps a DrawHost in a WPF Border so the drawing surface can be placed in a WPF layout and used
 * through one object. The constructor creates the host, makes it the Border's single child and
 * subscribes to its events. After that, almost every public method and property simply forwards to
 * draw_host_ without checking or converting anything, so all behaviour, defaults and range rules
 * belong to the host. Host events come back through private On… handlers and are raised again with
 * this control as the sender. AreaGotFocus is the exception: its handler moves keyboard focus to
 * this control instead of raising an event. Dispose(true) first detaches the host from the Border
 * and then disposes it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Input;

namespace Honeywell.Ldc.Ui
{
    // WPF control class.  The user class name should have a Wpf suffix since it is contained within a WPF control.
    public class DrawControlWpf : Border, IDisposable
    {
        // Constructor
        // If the child control has one or more constructors, all must be duplicated in this class.  Of course, other methods are possible.
        public DrawControlWpf() : base()
        {
            // Always enable keyboard access
            Focusable = true;

            // Create DrawHost and attach it to this control
            DrawHost draw_host = new DrawHost();
            // draw_host_ is assigned here and nowhere else in the class, so every forwarding
            // member below depends on this constructor having run. IsCreated is the only member
            // that checks the field for null.
            draw_host_ = draw_host;

            // A Border holds exactly one child, so the host becomes the whole visual content of
            // this control. Assigning Child again later would replace the host in the visual tree.
            Child = draw_host;

            // Pipe events through from DrawHost to this object
            draw_host_.Created += OnCreated;
            // Each subscription pairs a host event with a private handler that raises the
            // same-named event from this control. An event added to DrawHost but not wired up here
            // never reaches code that subscribes through DrawControlWpf.
            draw_host_.IconCreate += OnIconCreate;
            draw_host_.IconUpdate += OnIconUpdate;
            draw_host_.IconDelete += OnIconDelete;
            draw_host_.IconRestore += OnIconRestore;
            // MouseEnter, MouseLeftButtonDown/Up, MouseRightButtonDown/Up, KeyDown and KeyUp are
            // declared again in this class. Those declarations hide the routed events of the same
            // names that Border inherits from UIElement. Code that subscribes through a
            // DrawControlWpf reference therefore gets the host's events, not the WPF routed ones.
            draw_host_.MouseEnter += OnMouseEnter;
            draw_host_.MouseExit += OnMouseExit;
            draw_host_.MouseLeftButtonDown += OnMouseLeftButtonDown;
            draw_host_.MouseLeftButtonUp += OnMouseLeftButtonUp;
            draw_host_.MouseLeftButtonDoubleClick += OnMouseLeftButtonDoubleClick;
            draw_host_.MouseRightButtonDown += OnMouseRightButtonDown;
            draw_host_.MouseRightButtonUp += OnMouseRightButtonUp;
            draw_host_.MouseRightButtonDoubleClick += OnMouseRightButtonDoubleClick;
            draw_host_.KeyDown += OnKeyDown;
            draw_host_.KeyUp += OnKeyUp;
            draw_host_.KeyPress += OnKeyPress;
            draw_host_.SelectionChange += OnSelectionChange;
            draw_host_.UndoRedoChange += OnUndoRedoChange;
            // AreaGotFocus has no public counterpart here. Its handler, OnAreaGotFocus, calls
            // Keyboard.Focus on this control rather than raising an event.
            draw_host_.AreaGotFocus += OnAreaGotFocus;
        }

        // Dispose
        private void DisposeHost()
        {
            // Delete children
            Child = null;
            // Child is cleared before the host is disposed, so the Border stops hosting the
            // element before it is torn down. The draw_host_ field keeps its reference afterwards.
            if (draw_host_ != null)
                draw_host_.Dispose();
        }

        // Print
        public void Print(System.IntPtr hDc, int left, int top, int width, int height)
        {
            // This overload fixes saveToner to false. Print(hdc, 0, 0, 800, 600) is the same as
            // calling Print(hdc, 0, 0, 800, 600, false).
            Print(hDc, left, top, width, height, false);
        }

        // Print
        public void Print(System.IntPtr hDc, int left, int top, int width, int height, [MarshalAs(UnmanagedType.U1)] Boolean saveToner)
        {
            // The device-context handle and the rectangle go to the host as given; nothing is
            // validated or converted here. The MarshalAs attributes on Boolean parameters only
            // matter when this method is marshalled to native code. In an ordinary managed call
            // they change nothing.
            draw_host_.Print(hDc, left, top, width, height, saveToner);
        }

        // Update
        public void Update()
        {
            // Only the host's Update is called. Nothing on the WPF side of this Border is
            // invalidated or re-measured here.
            draw_host_.Update();
        }

        // Move
        public void Move(int left, int top, int width, int height)
        {
            // The rectangle goes only to the host. This method does not change the Border's own
            // Width, Height or margins.
            draw_host_.Move(left, top, width, height);
        }

        // Save
        public void Save(string filePath)
        {
            // filePath is not checked here, so a null, empty or invalid path reaches the host
            // unchanged.
            draw_host_.Save(filePath);
        }

        // SaveWmf
        public void SaveWmf(string filePath, int width, int height)
        {
            // width and height go through unchecked, so zero or negative sizes reach the host as
            // given.
            draw_host_.SaveWmf(filePath, width, height);
        }

        // CanConvertDWG
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean CanConvertDWG()
        {
            // The result comes straight from the host. This class does not require CanConvertDWG
            // to be called before ConvertDWGToDXF.
            return draw_host_.CanConvertDWG();
        }

        // ConvertDWGToDXF
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean ConvertDWGToDXF(string dwgDirectory, string dxfDirectory)
        {
            // Both directory strings go through unchecked, and the host's bool is returned
            // unchanged.
            return draw_host_.ConvertDWGToDXF(dwgDirectory, dxfDirectory);
        }

        // Clear
        public void Clear()
        {
            // Clear is a direct forward. Any undo history, selection or background handling it
            // involves is decided by the host.
            draw_host_.Clear();
        }

        // CreateBackground
        public Element CreateBackground(string path)
        {
            // Each CreateBackground overload maps one-to-one onto the host overload with the same
            // parameters. When width, height or center is left out, the value used is chosen by
            // the host, not by this class.
            return draw_host_.CreateBackground(path);
        }
        public Element CreateBackground(string path, double width)
        {
            // width is a double here, so an integer argument converts implicitly.
            // CreateBackground(path, 500) binds to this overload.
            return draw_host_.CreateBackground(path, width);
        }
        public Element CreateBackground(string path, double width, double height)
        {
            return draw_host_.CreateBackground(path, width, height);
        }
        public Element CreateBackground(string path, double width, double height, [MarshalAs(UnmanagedType.U1)] Boolean center)
        {
            // The Element the host returns is passed back unchanged. This wrapper keeps no
            // reference to it.
            return draw_host_.CreateBackground(path, width, height, center);
        }

        // ClearBackground
        public void ClearBackground()
        {
            draw_host_.ClearBackground();
        }

        // CreateImage
        public Element CreateImage(string path)
        {
            // The returned Element comes straight from the host. This class neither stores it nor
            // adds it to any collection.
            return draw_host_.CreateImage(path);
        }
        public Element CreateImage(string path, [MarshalAs(UnmanagedType.U1)] Boolean ungroup)
        {
            return draw_host_.CreateImage(path, ungroup);
        }
        /// <summary>
        /// The width and height overloads mix int and double. CreateImage(path, 200, 100) binds to
        /// the int overload and CreateImage(path, 200.0, 100.0, true) to the double one.
        /// CreateImage(path, 200.0, 100.0) does not compile, because no two-double overload exists
        /// and double does not convert implicitly to int.
        /// </summary>
        public Element CreateImage(string path, int width)
        {
            return draw_host_.CreateImage(path, width);
        }
        public Element CreateImage(string path, int width, int height)
        {
            return draw_host_.CreateImage(path, width, height);
        }
        public Element CreateImage(string path, double width, double height, [MarshalAs(UnmanagedType.U1)] Boolean ungroup)
        {
            // This is the only CreateImage overload that combines an explicit size with the
            // ungroup flag, and its sizes are doubles.
            return draw_host_.CreateImage(path, width, height, ungroup);
        }

        // CreateTextElement
        public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation)
        {
            // All nine arguments pass through untouched. color is a plain int whose encoding is
            // defined by the host, and orientation is an int rather than an enum, so any range
            // rules live in the host.
            return draw_host_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation);
        }
        public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, [MarshalAs(UnmanagedType.U1)] Boolean fontBold)
        {
            // Each longer CreateTextElement overload adds one style flag in a fixed order:
            // fontBold, then fontItalic. To set italic you must also pass bold.
            return draw_host_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold);
        }
        public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, [MarshalAs(UnmanagedType.U1)] Boolean fontBold, [MarshalAs(UnmanagedType.U1)] Boolean fontItalic)
        {
            return draw_host_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, fontItalic);
        }

        // CreateIcon
        public Icon CreateIcon()
        {
            // The CreateIcon overloads each forward to the matching host overload. The
            // parameterless form leaves caption, image and placement entirely to the host.
            return draw_host_.CreateIcon();
        }
        public Icon CreateIcon(double left, double top, double width, double height)
        {
            return draw_host_.CreateIcon(left, top, width, height);
        }
        public Icon CreateIcon(string caption, string imagePath)
        {
            return draw_host_.CreateIcon(caption, imagePath);
        }
        public Icon CreateIcon(string caption, string imagePath, double left, double top, double width)
        {
            // This overload takes width but no height. The height used is the host's choice for
            // this argument list.
            return draw_host_.CreateIcon(caption, imagePath, left, top, width);
        }
        public Icon CreateIcon(string caption, string imagePath, double left, double top, double width, double height)
        {
            return draw_host_.CreateIcon(caption, imagePath, left, top, width, height);
        }

        // AddElement
        public void AddElement(Element element)
        {
            // AddElement, RemoveElement and DeleteElement call three different host methods, and
            // nothing is shared between them here. Any difference between removing and deleting an
            // element lies in the host.
            draw_host_.AddElement(element);
        }

        // RemoveElement
        public void RemoveElement(Element element)
        {
            draw_host_.RemoveElement(element);
        }

        // DeleteElement
        public void DeleteElement(Element element)
        {
            draw_host_.DeleteElement(element);
        }

        // ZoomIn
        public void ZoomIn()
        {
            // ZoomIn, ZoomOut and ZoomFull are direct forwards. Any step size or limit is set by
            // the host.
            draw_host_.ZoomIn();
        }

        // ZoomOut
        public void ZoomOut()
        {
            draw_host_.ZoomOut();
        }

        // ZoomFull
        public void ZoomFull()
        {
            draw_host_.ZoomFull();
        }

        // ZoomIcon
        public void ZoomIcon(Icon icon)
        {
            draw_host_.ZoomIcon(icon);
        }
        /// <summary>
        /// scale_percent is passed as given, for example 150.0 for 150 percent. The one-argument
        /// overload leaves the scale to the host.
        /// </summary>
        public void ZoomIcon(Icon icon, double scale_percent)
        {
            draw_host_.ZoomIcon(icon, scale_percent);
        }

        // BringSelectedIntoView
        public void BringSelectedIntoView()
        {
            draw_host_.BringSelectedIntoView();
        }

        // AnimationReset
        public void AnimationReset()
        {
            draw_host_.AnimationReset();
        }

        // ExecuteAction
        public void ExecuteAction(ToolActionEnum action)
        {
            // The ToolActionEnum value is forwarded unchanged. Which actions are valid with the
            // current Tool is decided by the host.
            draw_host_.ExecuteAction(action);
        }

        // Normalize
        public void Normalize(int width, int height)
        {
            // width and height are ints passed straight through, with no check for zero or
            // negative values.
            draw_host_.Normalize(width, height);
        }

        // Undo
        public void Undo()
        {
            // Undo is not guarded by CanUndo here; calling it with nothing to undo is handled by
            // the host. The UndoRedoChange event is the signal for re-reading CanUndo and CanRedo.
            draw_host_.Undo();
        }

        // CanUndo
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean CanUndo()
        {
            // [return: MarshalAs(UnmanagedType.U1)] marshals the result as a one-byte boolean only
            // for native callers. Managed callers receive a normal bool.
            return draw_host_.CanUndo();
        }

        // Redo
        public void Redo()
        {
            draw_host_.Redo();
        }

        // CanRedo
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean CanRedo()
        {
            return draw_host_.CanRedo();
        }

        // ClearUndoRedo
        public void ClearUndoRedo()
        {
            // ClearUndoRedo is a direct forward. Whether it raises UndoRedoChange is up to the
            // host.
            draw_host_.ClearUndoRedo();
        }

        // PostInitialize
        public void PostInitialize()
        {
            // This wrapper does not check IsCreated before forwarding PostInitialize. The Created
            // event, raised again below, is the point where the host reports that creation has
            // finished.
            draw_host_.PostInitialize();
        }

        // SetSelectIconWidth
        public void SetSelectIconWidth(double width)
        {
            // The width goes to the host unchecked.
            draw_host_.SetSelectIconWidth(width);
        }

        // SelectElementDelete
        public void SelectElementDelete()
        {
            draw_host_.SelectElementDelete();
        }

        // SetFont
        public void SetFont(string name, double height, [MarshalAs(UnmanagedType.U1)] Boolean bold, [MarshalAs(UnmanagedType.U1)] Boolean italic, [MarshalAs(UnmanagedType.U1)] Boolean underline, [MarshalAs(UnmanagedType.U1)] Boolean strikeOut)
        {
            // SetFont sets the name, height and all four style flags in one host call. The
            // FontBold, FontItalic, FontUnderline and FontStrikeOut properties below each change
            // one flag.
            draw_host_.SetFont(name, height, bold, italic, underline, strikeOut);
        }

        // Extract
        public void Extract(System.Collections.Generic.List<ExtractMatch> matchList, string fileName, System.Collections.Generic.List<ExtractCriteria> criteriaList)
        {
            // Both lists are reference types and are passed as the same instances, not copies. Any
            // entries the host adds or changes are visible to the caller after the call returns.
            draw_host_.Extract(matchList, fileName, criteriaList);
        }

        // GetElement
        public Element GetElement(uint index)
        {
            // Indexes are uint, so negative values cannot be passed; the upper bound is enforced
            // by the host. Loop with i < ElementCount rather than i <= ElementCount - 1, because
            // with a count of 0, 0u - 1 wraps to 4294967295.
            return draw_host_.GetElement(index);
        }

        // GetBackground
        public Element GetBackground(uint index)
        {
            // GetBackground pairs with BackgroundCount, GetDrawElement with DrawElementCount,
            // GetIcon with IconCount, and GetSelectedElement with SelectedElementCount.
            return draw_host_.GetBackground(index);
        }

        // GetDrawElement
        public Element GetDrawElement(uint index)
        {
            return draw_host_.GetDrawElement(index);
        }

        // GetIcon
        public Icon GetIcon(uint index)
        {
            return draw_host_.GetIcon(index);
        }

        // GetSelectedElement
        public Element GetSelectedElement(uint index)
        {
            return draw_host_.GetSelectedElement(index);
        }

        // IsPointInsideTransparentArea
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean IsPointInsideTransparentArea(double x, double y)
        {
            // x and y go to the host unconverted. This class does not translate WPF coordinates
            // into host coordinates.
            return draw_host_.IsPointInsideTransparentArea(x, y);
        }

        // IsCreated property
        public Boolean IsCreated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // IsCreated is the only member that checks draw_host_ for null, and it returns
                // false in that case instead of throwing. Otherwise it reports the host's own
                // IsCreated flag.
                return ((draw_host_ != null) && (draw_host_.IsCreated));
            }
        }

        // AreaHeight property
        public int AreaHeight
        {
            get
            {
                // AreaHeight and AreaWidth are read-only ints from the host. They are separate
                // from the Border's ActualHeight and ActualWidth.
                return draw_host_.AreaHeight;
            }
        }

        // AreaWidth property
        public int AreaWidth
        {
            get
            {
                return draw_host_.AreaWidth;
            }
        }

        // BackgroundColor property
        public int BackgroundColor
        {
            get
            {
                // BackgroundColor, ForegroundColor, LineColor and FillColor are all plain ints
                // read from and written to the host unchanged.
                return draw_host_.BackgroundColor;
            }
            set
            {
                draw_host_.BackgroundColor = value;
            }
        }

        // ForegroundColor property
        public int ForegroundColor
        {
            get
            {
                return draw_host_.ForegroundColor;
            }
            set
            {
                draw_host_.ForegroundColor = value;
            }
        }

        // ElementCount property
        public uint ElementCount
        {
            get
            {
                // The count properties are uint and are read live from the host on each access, so
                // a count can change between two reads if the drawing is edited.
                return draw_host_.ElementCount;
            }
        }

        // BackgroundCount property
        public uint BackgroundCount
        {
            get
            {
                return draw_host_.BackgroundCount;
            }
        }
        
        // DrawElementCount property
        public uint DrawElementCount
        {
            get
            {
                return draw_host_.DrawElementCount;
            }
        }

        // IconCount property
        public uint IconCount
        {
            get
            {
                return draw_host_.IconCount;
            }
        }

        // SelectedElementCount property
        public uint SelectedElementCount
        {
            get
            {
                // SelectedElementCount bounds the indexes accepted by GetSelectedElement.
                return draw_host_.SelectedElementCount;
            }
        }

        // IsIconSelected property
        public Boolean IsIconSelected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // IsIconSelected is read from the host. It is reported separately from
                // SelectedElementCount.
                return draw_host_.IsIconSelected;
            }
        }

        // SelectedElementCombinedEditablePropertyMask property
        public PropType SelectedElementCombinedEditablePropertyMask
        {
            get
            {
                // The PropType value is passed through as returned by the host. This class does
                // not combine anything itself, despite the property's name.
                return draw_host_.SelectedElementCombinedEditablePropertyMask;
            }
        }

        // Tool property
        public ToolEnum Tool
        {
            get
            {
                // Setting Tool only assigns the host property. Any mode change or cursor update
                // that follows happens in the host.
                return draw_host_.Tool;
            }
            set
            {
                draw_host_.Tool = value;
            }
        }

        // Grid property
        public Boolean Grid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return draw_host_.Grid;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Assigning Grid goes straight to the host. The [param: MarshalAs] attribute on
                // the setter affects only native marshalling.
                draw_host_.Grid = value;
            }
        }

        // LineColor property
        public int LineColor
        {
            get
            {
                return draw_host_.LineColor;
            }
            set
            {
                draw_host_.LineColor = value;
            }
        }

        // LineStyle property
        public LineStyleEnum LineStyle
        {
            get
            {
                return draw_host_.LineStyle;
            }
            set
            {
                draw_host_.LineStyle = value;
            }
        }

        // LineWidth property
        public double LineWidth
        {
            get
            {
                return draw_host_.LineWidth;
            }
            set
            {
                // LineWidth is a double passed through unchecked, so zero or negative widths reach
                // the host as given.
                draw_host_.LineWidth = value;
            }
        }

        // FillColor property
        public int FillColor
        {
            get
            {
                return draw_host_.FillColor;
            }
            set
            {
                draw_host_.FillColor = value;
            }
        }

        // FillOpacity property
        public Boolean FillOpacity
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return draw_host_.FillOpacity;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // FillOpacity is a Boolean here, not a numeric opacity. Its meaning is set by the
                // host.
                draw_host_.FillOpacity = value;
            }
        }

        // FillStyle property
        public FillStyleEnum FillStyle
        {
            get
            {
                return draw_host_.FillStyle;
            }
            set
            {
                draw_host_.FillStyle = value;
            }
        }

        // HatchStyle property
        public HatchStyleEnum HatchStyle
        {
            get
            {
                return draw_host_.HatchStyle;
            }
            set
            {
                draw_host_.HatchStyle = value;
            }
        }

        // AreaFont property
        public System.Drawing.Font AreaFont
        {
            get
            {
                // AreaFont exchanges a System.Drawing.Font object with the host. AreaFontName and
                // AreaFontHeight are separate host properties, and this class does not keep them
                // in step with AreaFont.
                return draw_host_.AreaFont;
            }

            set
            {
                draw_host_.AreaFont = value;
            }
        }

        // AreaFontName property
        public String AreaFontName
        {
            get
            {
                return draw_host_.AreaFontName;
            }
            set
            {
                draw_host_.AreaFontName = value;
            }
        }

        // AreaFontHeight property
        public double AreaFontHeight
        {
            get
            {
                return draw_host_.AreaFontHeight;
            }
            set
            {
                draw_host_.AreaFontHeight = value;
            }
        }

        // FontBold property
        public Boolean FontBold
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return draw_host_.FontBold;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // The FontBold, FontItalic, FontUnderline and FontStrikeOut setters each forward
                // one flag. SetFont above sets all of them together.
                draw_host_.FontBold = value;
            }
        }

        // FontItalic property
        public Boolean FontItalic
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return draw_host_.FontItalic;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                draw_host_.FontItalic = value;
            }
        }

        // FontUnderline property
        public Boolean FontUnderline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return draw_host_.FontUnderline;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                draw_host_.FontUnderline = value;
            }
        }

        // FontStrikeOut property
        public Boolean FontStrikeOut
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return draw_host_.FontStrikeOut;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                draw_host_.FontStrikeOut = value;
            }
        }

        // native_handle property
        public Draw native_handle
        {
            get
            {
                // native_handle returns the host's native_handle value of type Draw unchanged.
                return draw_host_.native_handle;
            }
        }

        // Host property
        public DrawHost Host
        {
            get
            {
                // Host exposes the inner DrawHost itself. Handlers attached directly to it receive
                // the host as sender, not this control.
                return draw_host_;
            }
        }

        //
        // Events
        //

        // Created event handler
        public event EventHandler Created;
        protected void raise_Created(Object value0, EventArgs value1)
        {
            // Copying the delegate to a local first means a subscriber that unsubscribes between
            // the null check and the call cannot cause a null invocation.
            var handler = Created;
            if (handler != null)
                handler(value0, value1);
        }

        // IconCreate event handler
        public event System.EventHandler<IconEventArgs> IconCreate;
        /// <summary>
        /// Each raise_ method is protected, so a derived class can raise the event itself with any
        /// sender and arguments. The handlers in this class always pass this as the sender.
        /// </summary>
        protected void raise_IconCreate(object value0, IconEventArgs value1)
        {
            var handler = IconCreate;
            if (handler != null)
                handler(value0, value1);
        }

        // IconUpdate event handler
        public event System.EventHandler<IconEventArgs> IconUpdate;
        protected void raise_IconUpdate(object value0, IconEventArgs value1)
        {
            var handler = IconUpdate;
            if (handler != null)
                handler(value0, value1);
        }

        // IconDelete event handler
        public event System.EventHandler<IconEventArgs> IconDelete;
        protected void raise_IconDelete(object value0, IconEventArgs value1)
        {
            var handler = IconDelete;
            if (handler != null)
                handler(value0, value1);
        }

        // IconRestore event handler
        public event System.EventHandler<IconEventArgs> IconRestore;
        protected void raise_IconRestore(object value0, IconEventArgs value1)
        {
            var handler = IconRestore;
            if (handler != null)
                handler(value0, value1);
        }


        // MouseEnter event handler
        public event System.EventHandler<MouseEventArgs> MouseEnter;
        /// <summary>
        /// This MouseEnter is a plain CLR event with EventHandler&lt;MouseEventArgs&gt;, separate
        /// from the routed UIElement.MouseEnter it hides.
        /// </summary>
        protected void raise_MouseEnter(object value0, MouseEventArgs value1)
        {
            var handler = MouseEnter;
            if (handler != null)
                handler(value0, value1);
        }

        // MouseExit event handler
        public event System.EventHandler<MouseEventArgs> MouseExit;
        /// <summary>
        /// MouseExit has no same-named event in the WPF base classes, so it only exists on this
        /// control.
        /// </summary>
        protected void raise_MouseExit(object value0, MouseEventArgs value1)
        {
            var handler = MouseExit;
            if (handler != null)
                handler(value0, value1);
        }

        // MouseLeftButtonDown event handler
        public event System.EventHandler<MouseEventArgs> MouseLeftButtonDown;
        protected void raise_MouseLeftButtonDown(object value0, MouseEventArgs value1)
        {
            var handler = MouseLeftButtonDown;
            if (handler != null)
                handler(value0, value1);
        }

        // MouseLeftButtonUp event handler
        public event System.EventHandler<MouseEventArgs> MouseLeftButtonUp;
        protected void raise_MouseLeftButtonUp(object value0, MouseEventArgs value1)
        {
            var handler = MouseLeftButtonUp;
            if (handler != null)
                handler(value0, value1);
        }

        // MouseLeftButtonDoubleClick event handler
        public event System.EventHandler<MouseEventArgs> MouseLeftButtonDoubleClick;
        protected void raise_MouseLeftButtonDoubleClick(object value0, MouseEventArgs value1)
        {
            var handler = MouseLeftButtonDoubleClick;
            if (handler != null)
                handler(value0, value1);
        }

        // MouseRightButtonDown event handler
        public event System.EventHandler<MouseEventArgs> MouseRightButtonDown;
        protected void raise_MouseRightButtonDown(object value0, MouseEventArgs value1)
        {
            var handler = MouseRightButtonDown;
            if (handler != null)
                handler(value0, value1);  
        }

        // MouseRightButtonUp event handler
        public event System.EventHandler<MouseEventArgs> MouseRightButtonUp;
        protected void raise_MouseRightButtonUp(object value0, MouseEventArgs value1)
        {
            var handler = MouseRightButtonUp;
            if (handler != null)
                handler(value0, value1);
        }

        // MouseRightButtonDoubleClick event handler
        public event System.EventHandler<MouseEventArgs> MouseRightButtonDoubleClick;
        protected void raise_MouseRightButtonDoubleClick(object value0, MouseEventArgs value1)
        {
            var handler = MouseRightButtonDoubleClick;
            if (handler != null)
                handler(value0, value1);
        }

        // KeyDown event handler
        public event System.EventHandler<KeyEventArgs> KeyDown;
        protected void raise_KeyDown(object value0, KeyEventArgs value1)
        {
            // this.KeyDown resolves to the event declared in this class, not to the inherited
            // UIElement.KeyDown routed event.
            var handler = this.KeyDown;
            if (handler != null)
                handler(value0, value1);
        }

        // KeyUp event handler
        public event System.EventHandler<KeyEventArgs> KeyUp;
        protected void raise_KeyUp(object value0, KeyEventArgs value1)
        {
            var handler = this.KeyUp;
            if (handler != null)
                handler(value0, value1);
        }

        // KeyPress event handler
        public event System.EventHandler<KeyEventArgs> KeyPress;
        /// <summary>
        /// KeyPress uses the same KeyEventArgs type as KeyDown and KeyUp, as declared here.
        /// </summary>
        protected void raise_KeyPress(object value0, KeyEventArgs value1)
        {
            var handler = this.KeyPress;
            if (handler != null)
                handler(value0, value1);
        }

        // SelectionChange event handler
        public event EventHandler SelectionChange;
        protected void raise_SelectionChange(object value0, EventArgs value1)
        {
            var handler = SelectionChange;
            if (handler != null)
                handler(value0, value1);
        }

        // UndoRedoChange event handler
        public event EventHandler UndoRedoChange;
        protected void raise_UndoRedoChange(object value0, EventArgs value1)
        {
            var handler = UndoRedoChange;
            // Like every raise_ method here, nothing happens when there are no subscribers.
            if (handler != null)
                handler(value0, value1);
        }

        // OnCreated 
        private void OnCreated(object sender, EventArgs e)
        {
            // The host's EventArgs are replaced with EventArgs.Empty, so subscribers to Created
            // get no data from the host's arguments, only this control as sender.
            raise_Created(this, EventArgs.Empty);
        }

        // OnIconCreate 
        void OnIconCreate(object sender, IconEventArgs icon)
        {
            // The IconEventArgs object from the host is passed on as the same instance. Only the
            // sender changes from the host to this control.
            raise_IconCreate(this, icon);
        }

        // OnIconUpdate 
        void OnIconUpdate(object sender, IconEventArgs icon)
        {
            raise_IconUpdate(this, icon);
        }

        // OnIconDelete 
        void OnIconDelete(object sender, IconEventArgs icon)
        {
            raise_IconDelete(this, icon);
        }

        // OnIconRestore 
        void OnIconRestore(object sender, IconEventArgs icon)
        {
            raise_IconRestore(this, icon);
        }

        // OnMouseEnter
        void OnMouseEnter(object sender, MouseEventArgs mouse)
        {
            // The mouse argument object is passed on unchanged. Any coordinates in it are as the
            // host reported them.
            raise_MouseEnter(this, mouse);
        }

        // OnMouseExit
        void OnMouseExit(object sender, MouseEventArgs mouse)
        {
            raise_MouseExit(this, mouse);
        }

        // OnLeftDown
        void OnMouseLeftButtonDown(object sender, MouseEventArgs mouse)
        {
            raise_MouseLeftButtonDown(this, mouse);
        }

        // OnLeftUp
        void OnMouseLeftButtonUp(object sender, MouseEventArgs mouse)
        {
            raise_MouseLeftButtonUp(this, mouse);
        }

        // OnLeftDblClick
        void OnMouseLeftButtonDoubleClick(object sender, MouseEventArgs mouse)
        {
            raise_MouseLeftButtonDoubleClick(this, mouse);
        }

        // OnRightDown
        void OnMouseRightButtonDown(object sender, MouseEventArgs mouse)
        {
            raise_MouseRightButtonDown(this, mouse);
        }

        // OnRightUp
        void OnMouseRightButtonUp(object sender, MouseEventArgs mouse)
        {
            raise_MouseRightButtonUp(this, mouse);
        }

        // OnRightDblClick
        void OnMouseRightButtonDoubleClick(object sender, MouseEventArgs mouse)
        {
            raise_MouseRightButtonDoubleClick(this, mouse);
        }

        // OnKeyDown
        void OnKeyDown(object sender, KeyEventArgs key)
        {
            // Key arguments are passed through as the same object, so changes a subscriber makes
            // to it can be seen by later subscribers of this event.
            raise_KeyDown(this, key);
        }

        // OnKeyUp
        void OnKeyUp(object sender, KeyEventArgs key)
        {
            raise_KeyUp(this, key);
        }

        // OnKeyPress
        void OnKeyPress(object sender, KeyEventArgs key)
        {
            raise_KeyPress(this, key);
        }

        // OnSelectionChange 
        void OnSelectionChange(object sender, EventArgs e)
        {
            // As with Created, the host's arguments are dropped in favour of EventArgs.Empty.
            raise_SelectionChange(this, EventArgs.Empty);
        }

        // OnAreaGotFocus 
        private void OnAreaGotFocus(object sender, EventArgs e)
        {
            // Keyboard.Focus only takes effect on a focusable element, which is why the
            // constructor sets Focusable to true. Without that, this call would not give the
            // control keyboard focus.
            Keyboard.Focus(this);
        }

        // OnUndoRedoChange 
        void OnUndoRedoChange(object sender, EventArgs e)
        {
            // UndoRedoChange also drops the host's arguments and re-raises with EventArgs.Empty
            // and this control as sender.
            raise_UndoRedoChange(this, EventArgs.Empty);
        }

        // draw_host_
        private DrawHost draw_host_;

        // IDisposable
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean A_0)
        {
            // A_0 is true when called from Dispose(). With false, nothing is released here, so a
            // call with false leaves the host alone.
            if (A_0)
            {
                // DisposeHost clears Child before disposing the host.
                DisposeHost();
            }
        }

        public void Dispose()
        {
            // Dispose(true) releases the host first; then GC.SuppressFinalize tells the runtime
            // that no finalizer needs to run for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
