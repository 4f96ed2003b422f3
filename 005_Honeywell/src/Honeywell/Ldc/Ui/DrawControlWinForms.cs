/*
 * Wraps one Draw object in a WinForms UserControl so it can be placed on a form, and forwards
 * almost every public method and property straight to that Draw, with some overloads filling in
 * fixed defaults. The Draw is built in the constructor, but OnLoad is where it receives the
 * control's window handle and size through Draw.Create. Right after that, OnLoad subscribes to the
 * Draw's events, and each private handler re-raises the matching event of this control with the
 * control itself as sender. OnSizeChanged keeps the Draw sized to the control outside design mode.
 * Dispose releases the Draw before the control's own resources.
 */
namespace Honeywell.Ldc.Ui;

using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class DrawControlWinForms : UserControl
{
    /// <summary>
    /// The single Draw that every forwarding member uses. It is assigned only in the constructor
    /// and never replaced in this class. This control owns it and disposes it in Dispose(true), not
    /// on the finalizer path.
    /// </summary>
    private Draw draw_;
    public DrawControlWinForms()
    {
        // Stays false if new Draw() throws. The finally block then disposes the base UserControl
        // so the partly built control does not linger without a Draw. There is no catch, so the
        // exception still reaches whoever is constructing the control.
        bool created = false;
        try
        {
            this.draw_ = new Draw();
            created = true;
        }
        finally
        {
            if (!created)
            {
                base.Dispose(true);
            }
        }
    }
    /// <summary>
    /// Same as the six-argument overload with saveToner fixed to false. The device context handle
    /// and the rectangle are passed on unchanged.
    /// </summary>
    public void Print(IntPtr hDc, int left, int top, int width, int height)
    {
        this.Print(hDc, left, top, width, height, false);
    }
    /// <summary>
    /// MarshalAs(UnmanagedType.U1) on a bool marks it as a one-byte value when this member is
    /// reached through interop. The same attribute on bool parameters and returns throughout this
    /// class has that meaning only and does not change managed callers.
    /// </summary>
    public void Print(IntPtr hDc, int left, int top, int width, int height, [MarshalAs(UnmanagedType.U1)] bool saveToner)
    {
        this.draw_.Print(hDc, left, top, width, height, saveToner);
    }
    /// <summary>
    /// Hides Control.Update instead of overriding it. A call through a variable typed as Control or
    /// UserControl runs the base repaint, and only a call through this type reaches Draw.Update.
    /// </summary>
    public void Update()
    {
        this.draw_.Update();
    }
    /// <summary>
    /// Places the Draw inside the control's window; OnSizeChanged calls the Draw's Move with origin
    /// 0,0 and the control's own size whenever the control is resized outside design mode.
    /// </summary>
    public void Move(int left, int top, int width, int height)
    {
        this.draw_.Move(left, top, width, height);
    }
    public void Save(string filePath)
    {
        this.draw_.Save(filePath);
    }
    /// <summary>
    /// Unlike Save, this export takes an explicit output width and height, which are passed through
    /// unchanged.
    /// </summary>
    public void SaveWmf(string filePath, int width, int height)
    {
        this.draw_.SaveWmf(filePath, width, height);
    }
    /// <summary>
    /// Lets a caller check whether DWG conversion is available before calling ConvertDWGToDXF. Both
    /// results come straight from the Draw.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool CanConvertDWG()
    {
        return this.draw_.CanConvertDWG();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool ConvertDWGToDXF(string dwgDirectory, string dxfDirectory)
    {
        return this.draw_.ConvertDWGToDXF(dwgDirectory, dxfDirectory);
    }
    public void Clear()
    {
        this.draw_.Clear();
    }
    /// <summary>
    /// The shorter CreateBackground overloads fill the missing arguments with 0.0 for width and
    /// height and true for center. For example, CreateBackground("plan", 200) becomes
    /// Draw.CreateBackground("plan", 200.0, 0.0, true).
    /// </summary>
    public Element CreateBackground(string path)
    {
        return this.draw_.CreateBackground(path, 0.0, 0.0, true);
    }
    public Element CreateBackground(string path, double width)
    {
        return this.draw_.CreateBackground(path, width, 0.0, true);
    }
    public Element CreateBackground(string path, double width, double height)
    {
        return this.draw_.CreateBackground(path, width, height, true);
    }
    public Element CreateBackground(string path, double width, double height, [MarshalAs(UnmanagedType.U1)] bool center)
    {
        return this.draw_.CreateBackground(path, width, height, center);
    }
    public void ClearBackground()
    {
        this.draw_.ClearBackground();
    }
    /// <summary>
    /// The shorter CreateImage overloads use 0.0 for each size they omit and false for ungroup.
    /// Only the four-argument overload lets the caller choose ungroup together with a size.
    /// </summary>
    public Element CreateImage(string path)
    {
        return this.draw_.CreateImage(path, 0.0, 0.0, false);
    }
    public Element CreateImage(string path, [MarshalAs(UnmanagedType.U1)] bool ungroup)
    {
        return this.draw_.CreateImage(path, 0.0, 0.0, ungroup);
    }
    /// <summary>
    /// The int width is widened to double and height is fixed at 0.0, so CreateImage("logo", 640)
    /// becomes Draw.CreateImage("logo", 640.0, 0.0, false).
    /// </summary>
    public Element CreateImage(string path, int width)
    {
        return this.draw_.CreateImage(path, (double)width, 0.0, false);
    }
    public Element CreateImage(string path, int width, int height)
    {
        return this.draw_.CreateImage(path, (double)width, (double)height, false);
    }
    public Element CreateImage(string path, double width, double height, [MarshalAs(UnmanagedType.U1)] bool ungroup)
    {
        return this.draw_.CreateImage(path, width, height, ungroup);
    }
    /// <summary>
    /// The shorter overloads pass false for fontBold and fontItalic. Colour, font size and
    /// orientation are plain ints and reach the Draw without checks or conversion here.
    /// </summary>
    public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation)
    {
        return this.draw_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, false, false);
    }
    public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, [MarshalAs(UnmanagedType.U1)] bool fontBold)
    {
        return this.draw_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, false);
    }
    public Element CreateTextElement(string text, double left, double top, double width, double height, int color, int fontSize, string fontName, int orientation, [MarshalAs(UnmanagedType.U1)] bool fontBold, [MarshalAs(UnmanagedType.U1)] bool fontItalic)
    {
        return this.draw_.CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, fontItalic);
    }
    /// <summary>
    /// Each CreateIcon overload maps to a Draw overload of the same shape, with no defaults filled
    /// in here. The returned Icon is whatever the Draw produces.
    /// </summary>
    public Icon CreateIcon()
    {
        return this.draw_.CreateIcon();
    }
    public Icon CreateIcon(double left, double top, double width, double height)
    {
        return this.draw_.CreateIcon(left, top, width, height);
    }
    public Icon CreateIcon(string caption, string imagePath)
    {
        return this.draw_.CreateIcon(caption, imagePath);
    }
    public Icon CreateIcon(string caption, string imagePath, double left, double top, double width)
    {
        return this.draw_.CreateIcon(caption, imagePath, left, top, width);
    }
    public Icon CreateIcon(string caption, string imagePath, double left, double top, double width, double height)
    {
        return this.draw_.CreateIcon(caption, imagePath, left, top, width, height);
    }
    /// <summary>
    /// Adding, removing and deleting an element go to three separate Draw methods; how removal
    /// differs from deletion is decided by the Draw.
    /// </summary>
    public void AddElement(Element element)
    {
        this.draw_.AddElement(element);
    }
    public void RemoveElement(Element element)
    {
        this.draw_.RemoveElement(element);
    }
    public void DeleteElement(Element element)
    {
        this.draw_.DeleteElement(element);
    }
    public void ZoomIn()
    {
        this.draw_.ZoomIn();
    }
    public void ZoomOut()
    {
        this.draw_.ZoomOut();
    }
    public void ZoomFull()
    {
        this.draw_.ZoomFull();
    }
    /// <summary>
    /// Passes a scale_percent of 0.0 when the caller gives none. That value goes to the Draw like
    /// any other.
    /// </summary>
    public void ZoomIcon(Icon icon)
    {
        this.draw_.ZoomIcon(icon, 0.0);
    }
    public void ZoomIcon(Icon icon, double scale_percent)
    {
        this.draw_.ZoomIcon(icon, scale_percent);
    }
    public void BringSelectedIntoView()
    {
        this.draw_.BringSelectedIntoView();
    }
    public void AnimationReset()
    {
        this.draw_.AnimationReset();
    }
    public void ExecuteAction(ToolActionEnum action)
    {
        this.draw_.ExecuteAction(action);
    }
    public void Normalize(int width, int height)
    {
        this.draw_.Normalize(width, height);
    }
    /// <summary>
    /// Undo, redo and their queries all forward to the Draw, which keeps the history. The
    /// UndoRedoChange event below is forwarded from the Draw so callers can refresh CanUndo and
    /// CanRedo.
    /// </summary>
    public void Undo()
    {
        this.draw_.Undo();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool CanUndo()
    {
        return this.draw_.CanUndo();
    }
    public void Redo()
    {
        this.draw_.Redo();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool CanRedo()
    {
        return this.draw_.CanRedo();
    }
    public void ClearUndoRedo()
    {
        this.draw_.ClearUndoRedo();
    }
    public void PostInitialize()
    {
        this.draw_.PostInitialize();
    }
    public void SetSelectIconWidth(double width)
    {
        this.draw_.SetSelectIconWidth(width);
    }
    public void SelectElementDelete()
    {
        this.draw_.SelectElementDelete();
    }
    /// <summary>
    /// Sets name, height and all four style flags in one call; the AreaFont, AreaFontName,
    /// AreaFontHeight and Font* properties below reach the same Draw settings one at a time.
    /// </summary>
    public void SetFont(string name, double height, [MarshalAs(UnmanagedType.U1)] bool bold, [MarshalAs(UnmanagedType.U1)] bool italic, [MarshalAs(UnmanagedType.U1)] bool underline, [MarshalAs(UnmanagedType.U1)] bool strikeOut)
    {
        this.draw_.SetFont(name, height, bold, italic, underline, strikeOut);
    }
    /// <summary>
    /// Both lists are passed as the same objects the caller holds, so any changes the Draw makes to
    /// them are visible to the caller after the call.
    /// </summary>
    public void Extract(System.Collections.Generic.List<ExtractMatch> matchList, string fileName, System.Collections.Generic.List<ExtractCriteria> criteriaList)
    {
        this.draw_.Extract(matchList, fileName, criteriaList);
    }
    /// <summary>
    /// The Get* lookups take a uint index, so a negative index cannot be passed. Any bounds check
    /// is left to the Draw.
    /// </summary>
    public Element GetElement(uint index)
    {
        return this.draw_.GetElement(index);
    }
    public Element GetBackground(uint index)
    {
        return this.draw_.GetBackground(index);
    }
    public Element GetDrawElement(uint index)
    {
        return this.draw_.GetDrawElement(index);
    }
    public Icon GetIcon(uint index)
    {
        return this.draw_.GetIcon(index);
    }
    public Element GetSelectedElement(uint index)
    {
        return this.draw_.GetSelectedElement(index);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsPointInsideTransparentArea(double x, double y)
    {
        return this.draw_.IsPointInsideTransparentArea(x, y);
    }
    /// <summary>
    /// Checks draw_ for null before asking the Draw, so it returns false instead of throwing when
    /// no Draw is present. It is the only member in this class that guards against a null draw_.
    /// </summary>
    public bool IsCreated
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_ != null && this.draw_.IsCreated;
        }
    }
    /// <summary>
    /// Read-only sizes reported by the Draw. They are separate from the control's own Width and
    /// Height, which OnSizeChanged copies into the Draw.
    /// </summary>
    public int AreaHeight
    {
        get
        {
            return this.draw_.AreaHeight;
        }
    }
    public int AreaWidth
    {
        get
        {
            return this.draw_.AreaWidth;
        }
    }
    /// <summary>
    /// Colours are exchanged as plain ints in both directions, with no conversion to or from
    /// System.Drawing.Color here.
    /// </summary>
    public int BackgroundColor
    {
        get
        {
            return this.draw_.BackgroundColor;
        }
        set
        {
            this.draw_.BackgroundColor = value;
        }
    }
    public int ForegroundColor
    {
        get
        {
            return this.draw_.ForegroundColor;
        }
        set
        {
            this.draw_.ForegroundColor = value;
        }
    }
    /// <summary>
    /// Counts are uint and pair with the Get* index lookups above.
    /// </summary>
    public uint ElementCount
    {
        get
        {
            return this.draw_.ElementCount;
        }
    }
    public uint BackgroundCount
    {
        get
        {
            return this.draw_.BackgroundCount;
        }
    }
    public uint DrawElementCount
    {
        get
        {
            return this.draw_.DrawElementCount;
        }
    }
    public uint IconCount
    {
        get
        {
            return this.draw_.IconCount;
        }
    }
    public uint SelectedElementCount
    {
        get
        {
            return this.draw_.SelectedElementCount;
        }
    }
    public bool IsIconSelected
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_.IsIconSelected;
        }
    }
    /// <summary>
    /// Returned exactly as the Draw computes it for the current selection.
    /// </summary>
    public PropType SelectedElementCombinedEditablePropertyMask
    {
        get
        {
            return this.draw_.SelectedElementCombinedEditablePropertyMask;
        }
    }
    public ToolEnum Tool
    {
        get
        {
            return this.draw_.Tool;
        }
        set
        {
            this.draw_.Tool = value;
        }
    }
    public bool Grid
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_.Grid;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.draw_.Grid = value;
        }
    }
    public int LineColor
    {
        get
        {
            return this.draw_.LineColor;
        }
        set
        {
            this.draw_.LineColor = value;
        }
    }
    public LineStyleEnum LineStyle
    {
        get
        {
            return this.draw_.LineStyle;
        }
        set
        {
            this.draw_.LineStyle = value;
        }
    }
    public double LineWidth
    {
        get
        {
            return this.draw_.LineWidth;
        }
        set
        {
            this.draw_.LineWidth = value;
        }
    }
    /// <summary>
    /// Shows the Draw's boolean FillOpacity as an int. Reading gives 1 for true and 0 for false,
    /// and writing treats any nonzero value as true. For example, setting 255 and reading back
    /// gives 1.
    /// </summary>
    public int FillOpacity
    {
        get
        {
            return this.draw_.FillOpacity ? 1 : 0;
        }
        set
        {
            this.draw_.FillOpacity = value != 0;
        }
    }
    public int FillColor
    {
        get
        {
            return this.draw_.FillColor;
        }
        set
        {
            this.draw_.FillColor = value;
        }
    }
    public FillStyleEnum FillStyle
    {
        get
        {
            return this.draw_.FillStyle;
        }
        set
        {
            this.draw_.FillStyle = value;
        }
    }
    public HatchStyleEnum HatchStyle
    {
        get
        {
            return this.draw_.HatchStyle;
        }
        set
        {
            this.draw_.HatchStyle = value;
        }
    }
    /// <summary>
    /// Passes the Font object itself both ways. No copy is made here, so the caller and the Draw
    /// hold the same instance.
    /// </summary>
    public System.Drawing.Font AreaFont
    {
        get
        {
            return this.draw_.AreaFont;
        }
        set
        {
            this.draw_.AreaFont = value;
        }
    }
    public string AreaFontName
    {
        get
        {
            return this.draw_.AreaFontName;
        }
        set
        {
            this.draw_.AreaFontName = value;
        }
    }
    public double AreaFontHeight
    {
        get
        {
            return this.draw_.AreaFontHeight;
        }
        set
        {
            this.draw_.AreaFontHeight = value;
        }
    }
    public bool FontBold
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_.FontBold;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.draw_.FontBold = value;
        }
    }
    public bool FontItalic
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_.FontItalic;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.draw_.FontItalic = value;
        }
    }
    public bool FontUnderline
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_.FontUnderline;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.draw_.FontUnderline = value;
        }
    }
    public bool FontStrikeOut
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return this.draw_.FontStrikeOut;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.draw_.FontStrikeOut = value;
        }
    }
    /// <summary>
    /// Returns the wrapped Draw itself, not a copy. Changes made through it affect this control
    /// directly and are not routed through the forwarding members.
    /// </summary>
    public Draw native_handle
    {
        get
        {
            return this.draw_;
        }
    }
    /// <summary>
    /// Each event keeps its handlers in a private delegate field like this one. Add and remove
    /// build a new combined delegate with Delegate.Combine or Delegate.Remove and store it back.
    /// Removing a handler that was never added leaves the field unchanged.
    /// </summary>
    private EventHandler createdHandler;
    public event EventHandler Created
    {
        // Synchronized on an instance accessor takes a lock on this control. Adds and removes from
        // different threads therefore run one after another and no update to the field is lost.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.createdHandler = (EventHandler)Delegate.Combine(this.createdHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.createdHandler = (EventHandler)Delegate.Remove(this.createdHandler, value);
        }
    }
    /// <summary>
    /// Protected raise_ methods let subclasses fire the event themselves. Every raise_ method in
    /// this class copies its field to a local before the null check.
    /// </summary>
    [SpecialName]
    protected void raise_Created(object sender, EventArgs e)
    {
        // The local copy means a handler removed on another thread between the check and the call
        // cannot turn the delegate null. The invocation list captured here is what runs.
        EventHandler ev = this.createdHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    /// <summary>
    /// The four icon events carry the IconEventArgs object that the Draw supplied.
    /// </summary>
    private EventHandler<IconEventArgs> iconCreateHandler;
    public event EventHandler<IconEventArgs> IconCreate
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.iconCreateHandler = (EventHandler<IconEventArgs>)Delegate.Combine(this.iconCreateHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.iconCreateHandler = (EventHandler<IconEventArgs>)Delegate.Remove(this.iconCreateHandler, value);
        }
    }
    [SpecialName]
    protected void raise_IconCreate(object sender, IconEventArgs e)
    {
        EventHandler<IconEventArgs> ev = this.iconCreateHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<IconEventArgs> iconUpdateHandler;
    public event EventHandler<IconEventArgs> IconUpdate
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.iconUpdateHandler = (EventHandler<IconEventArgs>)Delegate.Combine(this.iconUpdateHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.iconUpdateHandler = (EventHandler<IconEventArgs>)Delegate.Remove(this.iconUpdateHandler, value);
        }
    }
    [SpecialName]
    protected void raise_IconUpdate(object sender, IconEventArgs e)
    {
        EventHandler<IconEventArgs> ev = this.iconUpdateHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<IconEventArgs> iconDeleteHandler;
    public event EventHandler<IconEventArgs> IconDelete
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.iconDeleteHandler = (EventHandler<IconEventArgs>)Delegate.Combine(this.iconDeleteHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.iconDeleteHandler = (EventHandler<IconEventArgs>)Delegate.Remove(this.iconDeleteHandler, value);
        }
    }
    [SpecialName]
    protected void raise_IconDelete(object sender, IconEventArgs e)
    {
        EventHandler<IconEventArgs> ev = this.iconDeleteHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<IconEventArgs> iconRestoreHandler;
    public event EventHandler<IconEventArgs> IconRestore
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.iconRestoreHandler = (EventHandler<IconEventArgs>)Delegate.Combine(this.iconRestoreHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.iconRestoreHandler = (EventHandler<IconEventArgs>)Delegate.Remove(this.iconRestoreHandler, value);
        }
    }
    [SpecialName]
    protected void raise_IconRestore(object sender, IconEventArgs e)
    {
        EventHandler<IconEventArgs> ev = this.iconRestoreHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    /// <summary>
    /// This event and the key events below reuse names of Control events with different handler
    /// types, which hides the inherited events. Code that subscribes through a Control reference
    /// attaches to the base event instead of this one.
    /// </summary>
    private EventHandler<MouseEventArgs> mouseEnterHandler;
    public event EventHandler<MouseEventArgs> MouseEnter
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseEnterHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseEnterHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseEnterHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseEnterHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseEnter(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseEnterHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseExitHandler;
    public event EventHandler<MouseEventArgs> MouseExit
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseExitHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseExitHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseExitHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseExitHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseExit(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseExitHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseLeftButtonDownHandler;
    public event EventHandler<MouseEventArgs> MouseLeftButtonDown
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseLeftButtonDownHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseLeftButtonDownHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseLeftButtonDownHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseLeftButtonDownHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseLeftButtonDown(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseLeftButtonDownHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseLeftButtonUpHandler;
    public event EventHandler<MouseEventArgs> MouseLeftButtonUp
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseLeftButtonUpHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseLeftButtonUpHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseLeftButtonUpHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseLeftButtonUpHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseLeftButtonUp(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseLeftButtonUpHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseLeftButtonDoubleClickHandler;
    public event EventHandler<MouseEventArgs> MouseLeftButtonDoubleClick
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseLeftButtonDoubleClickHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseLeftButtonDoubleClickHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseLeftButtonDoubleClickHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseLeftButtonDoubleClickHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseLeftButtonDoubleClick(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseLeftButtonDoubleClickHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseRightButtonDownHandler;
    public event EventHandler<MouseEventArgs> MouseRightButtonDown
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseRightButtonDownHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseRightButtonDownHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseRightButtonDownHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseRightButtonDownHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseRightButtonDown(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseRightButtonDownHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseRightButtonUpHandler;
    public event EventHandler<MouseEventArgs> MouseRightButtonUp
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseRightButtonUpHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseRightButtonUpHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseRightButtonUpHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseRightButtonUpHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseRightButtonUp(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseRightButtonUpHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<MouseEventArgs> mouseRightButtonDoubleClickHandler;
    public event EventHandler<MouseEventArgs> MouseRightButtonDoubleClick
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.mouseRightButtonDoubleClickHandler = (EventHandler<MouseEventArgs>)Delegate.Combine(this.mouseRightButtonDoubleClickHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.mouseRightButtonDoubleClickHandler = (EventHandler<MouseEventArgs>)Delegate.Remove(this.mouseRightButtonDoubleClickHandler, value);
        }
    }
    [SpecialName]
    protected void raise_MouseRightButtonDoubleClick(object sender, MouseEventArgs e)
    {
        EventHandler<MouseEventArgs> ev = this.mouseRightButtonDoubleClickHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<KeyEventArgs> keyDownHandler;
    public event EventHandler<KeyEventArgs> KeyDown
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.keyDownHandler = (EventHandler<KeyEventArgs>)Delegate.Combine(this.keyDownHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.keyDownHandler = (EventHandler<KeyEventArgs>)Delegate.Remove(this.keyDownHandler, value);
        }
    }
    [SpecialName]
    protected void raise_KeyDown(object sender, KeyEventArgs e)
    {
        EventHandler<KeyEventArgs> ev = this.keyDownHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler<KeyEventArgs> keyUpHandler;
    public event EventHandler<KeyEventArgs> KeyUp
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.keyUpHandler = (EventHandler<KeyEventArgs>)Delegate.Combine(this.keyUpHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.keyUpHandler = (EventHandler<KeyEventArgs>)Delegate.Remove(this.keyUpHandler, value);
        }
    }
    [SpecialName]
    protected void raise_KeyUp(object sender, KeyEventArgs e)
    {
        EventHandler<KeyEventArgs> ev = this.keyUpHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    /// <summary>
    /// KeyPress here carries KeyEventArgs, unlike the base Control.KeyPress. The forwarding handler
    /// passes the Draw's argument object through as is.
    /// </summary>
    private EventHandler<KeyEventArgs> keyPressHandler;
    public event EventHandler<KeyEventArgs> KeyPress
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.keyPressHandler = (EventHandler<KeyEventArgs>)Delegate.Combine(this.keyPressHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.keyPressHandler = (EventHandler<KeyEventArgs>)Delegate.Remove(this.keyPressHandler, value);
        }
    }
    [SpecialName]
    protected void raise_KeyPress(object sender, KeyEventArgs e)
    {
        EventHandler<KeyEventArgs> ev = this.keyPressHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    /// <summary>
    /// SelectionChange and UndoRedoChange are raised with EventArgs.Empty, so subscribers receive
    /// no data from the Draw and must query properties such as SelectedElementCount or CanUndo.
    /// </summary>
    private EventHandler selectionChangeHandler;
    public event EventHandler SelectionChange
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.selectionChangeHandler = (EventHandler)Delegate.Combine(this.selectionChangeHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.selectionChangeHandler = (EventHandler)Delegate.Remove(this.selectionChangeHandler, value);
        }
    }
    [SpecialName]
    protected void raise_SelectionChange(object sender, EventArgs e)
    {
        EventHandler ev = this.selectionChangeHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    private EventHandler undoRedoChangeHandler;
    public event EventHandler UndoRedoChange
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.undoRedoChangeHandler = (EventHandler)Delegate.Combine(this.undoRedoChangeHandler, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.undoRedoChangeHandler = (EventHandler)Delegate.Remove(this.undoRedoChangeHandler, value);
        }
    }
    [SpecialName]
    protected void raise_UndoRedoChange(object sender, EventArgs e)
    {
        EventHandler ev = this.undoRedoChangeHandler;
        if (ev != null)
        {
            ev(sender, e);
        }
    }
    /// <summary>
    /// Runs once the control is about to be shown, which is when the Draw is actually created.
    /// Until then the Draw exists but has no window; callers can test IsCreated.
    /// </summary>
    protected override void OnLoad(EventArgs args)
    {
        // Reading Handle forces the control's window to be created if it does not exist yet, so
        // Create always receives a real window handle.
        nint handle = this.Handle;
        // In design mode the Draw gets a 1 by 1 area instead of the control's size. This matches
        // OnSizeChanged, which skips resizing in design mode.
        this.draw_.Create(handle, 0, 0, this.DesignMode ? 1 : this.Width, this.DesignMode ? 1 : this.Height);
        // Subscriptions are made only after Create returns. Anything the Draw raises synchronously
        // inside Create therefore does not reach this control's subscribers. OnLoad subscribes
        // each time it runs, and nothing in this class unsubscribes.
        this.draw_.Created += new EventHandler(this.OnCreated);
        this.draw_.IconCreate += new EventHandler<IconEventArgs>(this.OnIconCreate);
        this.draw_.IconUpdate += new EventHandler<IconEventArgs>(this.OnIconUpdate);
        this.draw_.IconDelete += new EventHandler<IconEventArgs>(this.OnIconDelete);
        this.draw_.IconRestore += new EventHandler<IconEventArgs>(this.OnIconRestore);
        this.draw_.MouseEnter += new EventHandler<MouseEventArgs>(this.OnMouseEnter);
        this.draw_.MouseExit += new EventHandler<MouseEventArgs>(this.OnMouseExit);
        this.draw_.MouseLeftButtonDown += new EventHandler<MouseEventArgs>(this.OnMouseLeftButtonDown);
        this.draw_.MouseLeftButtonUp += new EventHandler<MouseEventArgs>(this.OnMouseLeftButtonUp);
        this.draw_.MouseLeftButtonDoubleClick += new EventHandler<MouseEventArgs>(this.OnMouseLeftButtonDoubleClick);
        this.draw_.MouseRightButtonDown += new EventHandler<MouseEventArgs>(this.OnMouseRightButtonDown);
        this.draw_.MouseRightButtonUp += new EventHandler<MouseEventArgs>(this.OnMouseRightButtonUp);
        this.draw_.MouseRightButtonDoubleClick += new EventHandler<MouseEventArgs>(this.OnMouseRightButtonDoubleClick);
        this.draw_.KeyDown += new EventHandler<KeyEventArgs>(this.OnKeyDown);
        this.draw_.KeyUp += new EventHandler<KeyEventArgs>(this.OnKeyUp);
        this.draw_.KeyPress += new EventHandler<KeyEventArgs>(this.OnKeyPress);
        this.draw_.SelectionChange += new EventHandler(this.OnSelectionChange);
        this.draw_.UndoRedoChange += new EventHandler(this.OnUndoRedoChange);
        // Called last so that Load handlers on this control already see a created Draw with
        // forwarding in place.
        base.OnLoad(args);
    }
    protected override void OnSizeChanged(EventArgs args)
    {
        // Skipped in design mode so the Draw keeps the 1 by 1 size given in OnLoad. At run time
        // the Draw always fills the control from 0,0 to Width by Height.
        if (!this.DesignMode)
        {
            this.draw_.Move(0, 0, this.Width, this.Height);
        }
        base.OnSizeChanged(args);
    }
    /// <summary>
    /// Every forwarding handler replaces the Draw as sender with this control, so subscribers see
    /// the control they attached to.
    /// </summary>
    private void OnCreated(object sender, EventArgs e)
    {
        this.raise_Created(this, EventArgs.Empty);
    }
    /// <summary>
    /// The IconEventArgs object from the Draw is forwarded unchanged, so any changes a subscriber
    /// makes to it are seen through the same object.
    /// </summary>
    private void OnIconCreate(object sender, IconEventArgs icon)
    {
        this.raise_IconCreate(this, icon);
    }
    private void OnIconUpdate(object sender, IconEventArgs icon)
    {
        this.raise_IconUpdate(this, icon);
    }
    private void OnIconDelete(object sender, IconEventArgs icon)
    {
        this.raise_IconDelete(this, icon);
    }
    private void OnIconRestore(object sender, IconEventArgs icon)
    {
        this.raise_IconRestore(this, icon);
    }
    private void OnMouseEnter(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseEnter(this, mouse);
    }
    private void OnMouseExit(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseExit(this, mouse);
    }
    private void OnMouseLeftButtonDown(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseLeftButtonDown(this, mouse);
    }
    private void OnMouseLeftButtonUp(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseLeftButtonUp(this, mouse);
    }
    private void OnMouseLeftButtonDoubleClick(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseLeftButtonDoubleClick(this, mouse);
    }
    private void OnMouseRightButtonDown(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseRightButtonDown(this, mouse);
    }
    private void OnMouseRightButtonUp(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseRightButtonUp(this, mouse);
    }
    private void OnMouseRightButtonDoubleClick(object sender, MouseEventArgs mouse)
    {
        this.raise_MouseRightButtonDoubleClick(this, mouse);
    }
    private void OnKeyDown(object sender, KeyEventArgs key)
    {
        this.raise_KeyDown(this, key);
    }
    private void OnKeyUp(object sender, KeyEventArgs key)
    {
        this.raise_KeyUp(this, key);
    }
    private void OnKeyPress(object sender, KeyEventArgs key)
    {
        this.raise_KeyPress(this, key);
    }
    private void OnSelectionChange(object sender, EventArgs e)
    {
        this.raise_SelectionChange(this, EventArgs.Empty);
    }
    private void OnUndoRedoChange(object sender, EventArgs e)
    {
        this.raise_UndoRedoChange(this, EventArgs.Empty);
    }
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // true means an explicit Dispose call, when it is fine to touch the managed Draw. false
        // means the finalizer path, where draw_ is left alone and only the base class is released.
        if (disposing)
        {
            // The Draw is released first and the base control second, inside finally. The
            // control's own window and resources are freed even if disposing the Draw throws, and
            // that exception still propagates.
            try
            {
                ReleaseDraw();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
    /// <summary>
    /// Disposes draw_ through IDisposable after a null check. The field keeps its reference
    /// afterwards, so members called later still reach the disposed Draw.
    /// </summary>
    void ReleaseDraw()
    {
        IDisposable disposable = this.draw_;
        if (disposable != null)
        {
            disposable.Dispose();
        }
    }
}
