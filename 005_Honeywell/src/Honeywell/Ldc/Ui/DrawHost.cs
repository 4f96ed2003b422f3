/*
 * Wraps a single Draw object in a WPF HwndHost so a WPF layout can hold it, and exposes its
 * drawing, editing, zoom, undo, printing and file operations as members that pass straight through
 * to it. Almost every method and property reads draw_ and forwards the call unchanged, so
 * behaviour, ranges and errors are those of Draw. The overloads only fill in default arguments.
 * Private On* handlers re-raise incoming notifications as this host's own events, with the host as
 * sender. Teardown disposes draw_ in DestroyWindowCore, while Dispose only releases the host's own
 * resources.
 */
namespace Honeywell.Ldc.Ui {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;

    /// <summary>
    /// This host provides a mechanism of interop UI framework.
    /// </summary>
    public partial class DrawHost : HwndHost {
        /// <summary>
        /// The wrapped drawing object. It is null after construction, and most members below
        /// dereference it without a check, so calling them while it is null throws
        /// NullReferenceException. Only IsCreated and DestroyWindowCore test it first.
        /// </summary>
        private Draw draw_;

        /// <summary>
        /// Leaves draw_ null, so callers that may run early should check IsCreated before using the
        /// forwarding members.
        /// </summary>
        public DrawHost() {
            draw_ = null;
        }

        /// <summary>
        /// Empty hook that Dispose(true) calls before the base cleanup; it frees nothing now, and
        /// draw_ is not released here.
        /// </summary>
        private void ReleaseManagedResources() {
        }

        /// <summary>
        /// WPF calls this when the hosted window is torn down. The only work is disposing draw_,
        /// and the hwnd argument is not used.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd) {
            IDisposable disposable = draw_;
            // Guards the case where draw_ was never set, so destroying the window is harmless
            // then.
            if(disposable != null) {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Same as the six-argument overload with saveToner false; the target is the device context
        /// hDc, and the rectangle is passed on as given.
        /// </summary>
        public void Print(IntPtr hDc, int left, int top, int width, int height) {
            draw_.Print(hDc, left, top, width, height, false);
        }

        public void Print(IntPtr hDc, int left, int top, int width, int height, bool saveToner) {
            draw_.Print(hDc, left, top, width, height, saveToner);
        }

        public void Update() {
            draw_.Update();
        }

        /// <summary>
        /// Passes the new bounds directly to draw_. Nothing here syncs them with the WPF layout
        /// size.
        /// </summary>
        public void Move(int left, int top, int width, int height) {
            draw_.Move(left, top, width, height);
        }

        public void Save(string filePath) {
            draw_.Save(filePath);
        }

        /// <summary>
        /// Unlike Save, this takes explicit output dimensions, which go to draw_ unchanged.
        /// </summary>
        public void SaveWmf(string filePath, int width, int height) {
            draw_.SaveWmf(filePath, width, height);
        }

        /// <summary>
        /// The result comes straight from draw_; this host keeps no cached capability flag.
        /// </summary>
        public bool CanConvertDWG() {
            return draw_.CanConvertDWG();
        }

        /// <summary>
        /// Returns draw_'s success flag for converting between the two directory paths; no path
        /// checks happen here.
        /// </summary>
        public bool ConvertDWGToDXF(string dwgDirectory, string dxfDirectory) {
            return draw_.ConvertDWGToDXF(dwgDirectory, dxfDirectory);
        }

        public void Clear() {
            draw_.Clear();
        }

        /// <summary>
        /// Background overloads share the defaults width 0, height 0 and center true. For example,
        /// CreateBackground("b.dwg", 500) becomes draw_.CreateBackground("b.dwg", 500.0, 0.0,
        /// true).
        /// </summary>
        public Element CreateBackground(string path) {
            return draw_.CreateBackground(path, 0d, 0d, true);
        }

        public Element CreateBackground(string path, double width) {
            return draw_.CreateBackground(path, width, 0d, true);
        }

        public Element CreateBackground(string path, double width, double height) {
            return draw_.CreateBackground(path, width, height, true);
        }

        /// <summary>
        /// The only background overload that lets the caller choose center; the others always pass
        /// true.
        /// </summary>
        public Element CreateBackground(string path, double width, double height, bool center) {
            return draw_.CreateBackground(path, width, height, center);
        }

        public void ClearBackground() {
            draw_.ClearBackground();
        }

        /// <summary>
        /// Image overloads share the defaults width 0, height 0 and ungroup false. Integer sizes
        /// are widened to double, so CreateImage("a.png", 200, 100) becomes
        /// draw_.CreateImage("a.png", 200.0, 100.0, false).
        /// </summary>
        public Element CreateImage(string path) {
            return draw_.CreateImage(path, 0d, 0d, false);
        }

        public Element CreateImage(string path, bool ungroup) {
            return draw_.CreateImage(path, 0d, 0d, ungroup);
        }

        public Element CreateImage(string path, int width) {
            return draw_.CreateImage(path, (double)width, 0d, false);
        }

        public Element CreateImage(string path, int width, int height) {
            return draw_.CreateImage(path, (double)width, (double)height, false);
        }

        /// <summary>
        /// Full form that all the shorter CreateImage overloads funnel into, with the same argument
        /// order.
        /// </summary>
        public Element CreateImage(string path, double width, double height, bool ungroup) {
            return draw_.CreateImage(path, width, height, ungroup);
        }

        /// <summary>
        /// Text overloads default fontBold and fontItalic to false. Colour and font size are ints,
        /// while position and size are doubles, all passed through unchanged.
        /// </summary>
        public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation) {
            return draw_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, false, false);
        }

        public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, bool fontBold) {
            return draw_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, false);
        }

        public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, bool fontBold, bool fontItalic) {
            return draw_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, fontItalic);
        }

        /// <summary>
        /// Each CreateIcon overload maps to a draw_ overload with the same parameters, so no
        /// defaults are filled in here.
        /// </summary>
        public Icon CreateIcon() {
            return draw_.CreateIcon();
        }

        public Icon CreateIcon(double left, double top, double width, double height) {
            return draw_.CreateIcon(left, top, width, height);
        }

        public Icon CreateIcon(string caption, string imagePath) {
            return draw_.CreateIcon(caption, imagePath);
        }

        public Icon CreateIcon(string caption, string imagePath, double left, double top, double width) {
            return draw_.CreateIcon(caption, imagePath, left, top, width);
        }

        public Icon CreateIcon(string caption, string imagePath, double left, double top, double width, double height) {
            return draw_.CreateIcon(caption, imagePath, left, top, width, height);
        }

        /// <summary>
        /// AddElement, RemoveElement and DeleteElement each go to a separate draw_ method. This
        /// host adds no bookkeeping of its own, so any difference between them lies in Draw.
        /// </summary>
        public void AddElement(Element element) {
            draw_.AddElement(element);
        }

        public void RemoveElement(Element element) {
            draw_.RemoveElement(element);
        }

        public void DeleteElement(Element element) {
            draw_.DeleteElement(element);
        }

        public void ZoomIn() {
            draw_.ZoomIn();
        }

        public void ZoomOut() {
            draw_.ZoomOut();
        }

        public void ZoomFull() {
            draw_.ZoomFull();
        }

        /// <summary>
        /// Uses 0 for scale_percent; the two-argument overload passes a caller-chosen value
        /// instead.
        /// </summary>
        public void ZoomIcon(Icon icon) {
            draw_.ZoomIcon(icon, 0d);
        }

        public void ZoomIcon(Icon icon, double scale_percent) {
            draw_.ZoomIcon(icon, scale_percent);
        }

        public void BringSelectedIntoView() {
            draw_.BringSelectedIntoView();
        }

        public void AnimationReset() {
            draw_.AnimationReset();
        }

        public void ExecuteAction(ToolActionEnum action) {
            draw_.ExecuteAction(action);
        }

        public void Normalize(int width, int height) {
            draw_.Normalize(width, height);
        }

        /// <summary>
        /// Undo and Redo go straight to draw_. Changes in availability come back through
        /// OnUndoRedoChange as the UndoRedoChange event, and CanUndo and CanRedo read the current
        /// state.
        /// </summary>
        public void Undo() {
            draw_.Undo();
        }

        public bool CanUndo() {
            return draw_.CanUndo();
        }

        public void Redo() {
            draw_.Redo();
        }

        public bool CanRedo() {
            return draw_.CanRedo();
        }

        public void ClearUndoRedo() {
            draw_.ClearUndoRedo();
        }

        /// <summary>
        /// Forwarded as is; this host does not call it itself, so the caller decides when it runs.
        /// </summary>
        public void PostInitialize() {
            draw_.PostInitialize();
        }

        public void SetSelectIconWidth(double width) {
            draw_.SetSelectIconWidth(width);
        }

        public void SelectElementDelete() {
            draw_.SelectElementDelete();
        }

        public void SetFont(string name, double height, bool bold, bool italic, bool underline, bool strikeOut) {
            draw_.SetFont(name, height, bold, italic, underline, strikeOut);
        }

        /// <summary>
        /// matchList is passed by reference to draw_, which may fill it; this method returns
        /// nothing of its own.
        /// </summary>
        public void Extract(List<ExtractMatch> matchList, string fileName, List<ExtractCriteria> criteriaList) {
            draw_.Extract(matchList, fileName, criteriaList);
        }

        /// <summary>
        /// The index-based getters pair with the count properties below (ElementCount,
        /// BackgroundCount, DrawElementCount, IconCount, SelectedElementCount). No bounds check
        /// happens here, so out-of-range handling is up to draw_.
        /// </summary>
        public Element GetElement(uint index) {
            return draw_.GetElement(index);
        }

        public Element GetBackground(uint index) {
            return draw_.GetBackground(index);
        }

        public Element GetDrawElement(uint index) {
            return draw_.GetDrawElement(index);
        }

        public Icon GetIcon(uint index) {
            return draw_.GetIcon(index);
        }

        public Element GetSelectedElement(uint index) {
            return draw_.GetSelectedElement(index);
        }

        /// <summary>
        /// Coordinates are passed through as doubles with no conversion between WPF and device
        /// units.
        /// </summary>
        public bool IsPointInsideTransparentArea(double x, double y) {
            return draw_.IsPointInsideTransparentArea(x, y);
        }

        /// <summary>
        /// Copies draw_ to a local first, so the null test and the IsCreated read use the same
        /// object. It returns false when draw_ is null, unlike the other properties, which would
        /// throw.
        /// </summary>
        public bool IsCreated {
            get {
                Draw draw = draw_;
                return draw != null && draw.IsCreated;
            }
        }

        /// <summary>
        /// Read-only sizes taken from draw_ on every access and never cached.
        /// </summary>
        public int AreaHeight {
            get { return draw_.AreaHeight; }
        }

        public int AreaWidth {
            get { return draw_.AreaWidth; }
        }

        /// <summary>
        /// Colours are plain ints passed both ways without conversion to WPF or GDI+ colour types.
        /// </summary>
        public int BackgroundColor {
            get { return draw_.BackgroundColor; }
            set { draw_.BackgroundColor = value; }
        }

        public int ForegroundColor {
            get { return draw_.ForegroundColor; }
            set { draw_.ForegroundColor = value; }
        }

        public uint ElementCount {
            get { return draw_.ElementCount; }
        }

        public uint BackgroundCount {
            get { return draw_.BackgroundCount; }
        }

        public uint DrawElementCount {
            get { return draw_.DrawElementCount; }
        }

        public uint IconCount {
            get { return draw_.IconCount; }
        }

        public uint SelectedElementCount {
            get { return draw_.SelectedElementCount; }
        }

        public bool IsIconSelected {
            get { return draw_.IsIconSelected; }
        }

        /// <summary>
        /// Read-only, recomputed by draw_ on each get; the host stores no copy.
        /// </summary>
        public PropType SelectedElementCombinedEditablePropertyMask {
            get { return draw_.SelectedElementCombinedEditablePropertyMask; }
        }

        /// <summary>
        /// Tool, line, fill and hatch settings are read-write pass-throughs. Setting one here has
        /// the same effect as setting it on draw_.
        /// </summary>
        public ToolEnum Tool {
            get { return draw_.Tool; }
            set { draw_.Tool = value; }
        }

        public bool Grid {
            get { return draw_.Grid; }
            set { draw_.Grid = value; }
        }

        public int LineColor {
            get { return draw_.LineColor; }
            set { draw_.LineColor = value; }
        }

        public LineStyleEnum LineStyle {
            get { return draw_.LineStyle; }
            set { draw_.LineStyle = value; }
        }

        public double LineWidth {
            get { return draw_.LineWidth; }
            set { draw_.LineWidth = value; }
        }

        public int FillColor {
            get { return draw_.FillColor; }
            set { draw_.FillColor = value; }
        }

        /// <summary>
        /// Despite the name, this is a bool, forwarded as is.
        /// </summary>
        public bool FillOpacity {
            get { return draw_.FillOpacity; }
            set { draw_.FillOpacity = value; }
        }

        public FillStyleEnum FillStyle {
            get { return draw_.FillStyle; }
            set { draw_.FillStyle = value; }
        }

        public HatchStyleEnum HatchStyle {
            get { return draw_.HatchStyle; }
            set { draw_.HatchStyle = value; }
        }

        /// <summary>
        /// AreaFont takes a GDI+ font, and AreaFontName, AreaFontHeight and the style flags below
        /// expose parts of the font setting. How they interact is decided by draw_, since each one
        /// forwards separately.
        /// </summary>
        public System.Drawing.Font AreaFont {
            get { return draw_.AreaFont; }
            set { draw_.AreaFont = value; }
        }

        public string AreaFontName {
            get { return draw_.AreaFontName; }
            set { draw_.AreaFontName = value; }
        }

        public double AreaFontHeight {
            get { return draw_.AreaFontHeight; }
            set { draw_.AreaFontHeight = value; }
        }

        public bool FontBold {
            get { return draw_.FontBold; }
            set { draw_.FontBold = value; }
        }

        public bool FontItalic {
            get { return draw_.FontItalic; }
            set { draw_.FontItalic = value; }
        }

        public bool FontUnderline {
            get { return draw_.FontUnderline; }
            set { draw_.FontUnderline = value; }
        }

        public bool FontStrikeOut {
            get { return draw_.FontStrikeOut; }
            set { draw_.FontStrikeOut = value; }
        }

        /// <summary>
        /// Returns draw_ itself, which may be null, so callers can reach Draw members this host
        /// does not wrap.
        /// </summary>
        public Draw native_handle {
            get { return draw_; }
        }

        /// <summary>
        /// Public events that the private On* handlers raise, with this host as the sender.
        /// </summary>
        public event EventHandler Created;
        public event EventHandler<IconEventArgs> IconCreate;
        public event EventHandler<IconEventArgs> IconUpdate;
        public event EventHandler<IconEventArgs> IconDelete;
        public event EventHandler<IconEventArgs> IconRestore;
        /// <summary>
        /// These use new to hide the inherited UIElement events of the same name. A subscriber
        /// through a DrawHost reference gets these, while one through a UIElement reference gets
        /// WPF's own events.
        /// </summary>
        public new event EventHandler<MouseEventArgs> MouseEnter;
        public event EventHandler<MouseEventArgs> MouseExit;
        public new event EventHandler<MouseEventArgs> MouseLeftButtonDown;
        public new event EventHandler<MouseEventArgs> MouseLeftButtonUp;
        public event EventHandler<MouseEventArgs> MouseLeftButtonDoubleClick;
        public new event EventHandler<MouseEventArgs> MouseRightButtonDown;
        public new event EventHandler<MouseEventArgs> MouseRightButtonUp;
        public event EventHandler<MouseEventArgs> MouseRightButtonDoubleClick;
        public new event EventHandler<KeyEventArgs> KeyDown;
        public new event EventHandler<KeyEventArgs> KeyUp;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler SelectionChange;
        public event EventHandler UndoRedoChange;
        public event EventHandler AreaGotFocus;

        /// <summary>
        /// The handler is copied to a local before the null test so that an unsubscribe between the
        /// test and the call cannot cause a null invoke. The incoming sender and arguments are
        /// dropped, and the event is raised with this and EventArgs.Empty.
        /// </summary>
        private void OnCreated(object sender, EventArgs e) {
            EventHandler handler = Created;
            if(handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The icon event handlers keep the incoming IconEventArgs object but replace the sender
        /// with this host, so subscribers always see the DrawHost.
        /// </summary>
        private void OnIconCreate(object sender, IconEventArgs icon) {
            EventHandler<IconEventArgs> handler = IconCreate;
            if(handler != null) {
                handler(this, icon);
            }
        }

        private void OnIconUpdate(object sender, IconEventArgs icon) {
            EventHandler<IconEventArgs> handler = IconUpdate;
            if(handler != null) {
                handler(this, icon);
            }
        }

        private void OnIconDelete(object sender, IconEventArgs icon) {
            EventHandler<IconEventArgs> handler = IconDelete;
            if(handler != null) {
                handler(this, icon);
            }
        }

        private void OnIconRestore(object sender, IconEventArgs icon) {
            EventHandler<IconEventArgs> handler = IconRestore;
            if(handler != null) {
                handler(this, icon);
            }
        }

        /// <summary>
        /// The mouse handlers follow the same pattern: the argument object is forwarded unchanged
        /// and only the sender is replaced. The double-click and MouseExit events have no inherited
        /// counterpart.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseEnter;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseExit(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseExit;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseLeftButtonDown;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseLeftButtonUp;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseLeftButtonDoubleClick(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseLeftButtonDoubleClick;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseRightButtonDown(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseRightButtonDown;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseRightButtonUp(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseRightButtonUp;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        private void OnMouseRightButtonDoubleClick(object sender, MouseEventArgs mouse) {
            EventHandler<MouseEventArgs> handler = MouseRightButtonDoubleClick;
            if(handler != null) {
                handler(this, mouse);
            }
        }

        /// <summary>
        /// The key handlers forward the argument object and raise the hiding KeyDown, KeyUp and the
        /// separate KeyPress events.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs key) {
            EventHandler<KeyEventArgs> handler = KeyDown;
            if(handler != null) {
                handler(this, key);
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs key) {
            EventHandler<KeyEventArgs> handler = KeyUp;
            if(handler != null) {
                handler(this, key);
            }
        }

        private void OnKeyPress(object sender, KeyEventArgs key) {
            EventHandler<KeyEventArgs> handler = KeyPress;
            if(handler != null) {
                handler(this, key);
            }
        }

        /// <summary>
        /// Raises SelectionChange with empty arguments, so subscribers must read
        /// SelectedElementCount or GetSelectedElement to learn what changed.
        /// </summary>
        private void OnSelectionChange(object sender, EventArgs e) {
            EventHandler handler = SelectionChange;
            if(handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises AreaGotFocus, not the inherited GotFocus routed event. Code listening to WPF
        /// focus on this host will not see this notification.
        /// </summary>
        private void OnGotFocus(object sender, EventArgs e) {
            EventHandler handler = AreaGotFocus;
            if(handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Drops any incoming data and signals only that undo or redo state changed; CanUndo and
        /// CanRedo give the new state.
        /// </summary>
        private void OnUndoRedoChange(object sender, EventArgs e) {
            EventHandler handler = UndoRedoChange;
            if(handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Standard dispose pattern. draw_ is not disposed here, because that is left to
        /// DestroyWindowCore.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                try {
                    // Managed cleanup runs only on an explicit Dispose, not from finalization.
                    this.ReleaseManagedResources();
                }
                finally {
                    // In a finally block so the base HwndHost cleanup still runs if
                    // ReleaseManagedResources throws.
                    base.Dispose(true);
                }
            }
            else {
                // Finalizer path, where only the base class releases its unmanaged state.
                base.Dispose(false);
            }
        }
    }
}
