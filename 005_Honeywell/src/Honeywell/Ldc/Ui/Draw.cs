#pragma warning disable 1591
using System;
using System.Drawing;
using std;
using System.Security;
using System.Runtime.InteropServices;
using static Draw.Exports;
namespace Honeywell.Ldc.Ui {
  /// <summary>
  /// 绘图区域
  /// </summary>
  public partial class Draw: IDisposable {
    #region 事件定义
    /// <summary>
    /// 绘图区创建完成事件
    /// </summary>
    public event System.EventHandler            Created;
    /// <summary>
    /// 矢量图创建完成事件
    /// </summary>
    public event System.EventHandler<IconEventArgs> IconCreate;
    /// <summary>
    /// 矢量图更新事件
    /// </summary>
    public event System.EventHandler<IconEventArgs> IconUpdate;
    /// <summary>
    /// 矢量图删除后事件
    /// </summary>
    public event System.EventHandler<IconEventArgs> IconDelete;
    /// <summary>
    /// 矢量图恢复后事件
    /// </summary>
    public event System.EventHandler<IconEventArgs> IconRestore;
    /// <summary>
    /// 鼠标进入控件事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseEnter;
    /// <summary>
    /// 鼠标开开控件事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseExit;
    /// <summary>
    /// 鼠标左键单击事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseLeftButtonDown;
    /// <summary>
    /// 鼠标左键抬起事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseLeftButtonUp;
    /// <summary>
    /// 鼠标左键双击事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseLeftButtonDoubleClick;
    /// <summary>
    /// 鼠标右键单击事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseRightButtonDown;
    /// <summary>
    /// 鼠标右键抬起事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseRightButtonUp;
    /// <summary>
    /// 鼠标右键双击事件
    /// </summary>
    public event System.EventHandler<MouseEventArgs> MouseRightButtonDoubleClick;
    /// <summary>
    /// 按键按下事件
    /// </summary>
    public event System.EventHandler<KeyEventArgs> KeyDown;
    /// <summary>
    /// 按键抬起事件
    /// </summary>
    public event System.EventHandler<KeyEventArgs> KeyUp;
    /// <summary>
    /// 按键事件
    /// </summary>
    public event System.EventHandler<KeyEventArgs> KeyPress;
    /// <summary>
    /// 选中矢量图变化事件
    /// </summary>
    public event System.EventHandler SelectionChange;
    /// <summary>
    /// 获得焦点事件
    /// </summary>
    public event System.EventHandler GotFocus;
    /// <summary>
    /// 每次撤销或重做后发生的事件
    /// </summary>
    public event System.EventHandler UndoRedoChange;
    #endregion
    #region 字段
    /// <summary>
    /// The one piece of state that every member checks. When it is not null, its proxy field is the
    /// native area handle that each export receives and that native_handle returns.
    /// </summary>
    private unsafe AreaProxy* area_proxy_;
    /// <summary>
    /// These fields are typed to the private callback delegates declared at the end of the class. A
    /// delegate stored in a field stays reachable, which matters for as long as native code may
    /// still call the function pointer made from it.
    /// </summary>
    private CallBack2 on_icon_create_;
    private CallBack1 on_icon_update_;
    private CallBack1 on_icon_delete_;
    private CallBack2 on_icon_restore_;
    private CallBack1 on_mouse_enter_;
    private CallBack1 on_mouse_exit_;
    private CallBack1 on_mouse_lbutton_down_;
    private CallBack1 on_mouse_lbutton_up_;
    private CallBack1 on_mouse_lbutton_dbl_click_;
    private CallBack1 on_mouse_rbutton_down_;
    private CallBack1 on_mouse_rbutton_up_;
    private CallBack1 on_mouse_rbutton_dbl_click_;
    private CallBack1 on_mouse_mbutton_down_;
    private CallBack1 on_mouse_mbutton_up_;
    private CallBack1 on_mouse_mbutton_dbl_click_;
    private CallBack1 on_key_down_;
    private CallBack1 on_key_up_;
    private CallBack1 on_key_press_;
    private CallBack0 on_selection_change_;
    private CallBack0 on_undo_redo_change_;
    private CallBack0 on_got_focus_;
    #endregion
    #region 构造函数
    /// <summary>
    /// 构造函数。
    /// </summary>
    public unsafe Draw() {
      // The object starts with no native area, so IsCreated is false and each guarded method,
      // getter and setter falls back until area_proxy_ is assigned.
      this.area_proxy_ = null;
    }
    /// <summary>
    /// 析构处理
    /// </summary>
    private unsafe void Destroy() {
      // The native area is torn down first and only then is the proxy freed, because the area is
      // reached through the proxy. Setting the pointer to null afterwards makes a second Destroy a
      // no-op and turns every later call into the fallback path.
      if (this.area_proxy_ != null) {
        area_destroy(this.area_proxy_);
        delete_(this.area_proxy_);
        this.area_proxy_ = null;
      }
    }
    #endregion
    #region 方法
    #region 打印方法
    /// <summary>
    /// 打印图形内容，坐标系原点位于左上角，单位为HIMETRIC
    /// </summary>
    /// <param name="hDc">设备环境句柄</param>
    public unsafe void Print(IntPtr hDc, int left, int top, int width, int height, Boolean saveToner) { if (area_proxy_ != null) { area_print(area_proxy_->proxy, hDc.ToPointer(), left, top, width, height, saveToner); } }
    /// <summary>
    /// 刷新绘图区
    /// </summary>
    public unsafe void Update() { if (area_proxy_ != null) { area_update(area_proxy_->proxy, 0); } }
    /// <summary>
    /// 改变绘图区位置及大小
    /// </summary>
    public unsafe void Move(int left, int top, int width, int height) { if (area_proxy_ != null) { area_move(area_proxy_->proxy, left, top, width, height); } }
    /// <summary>
    /// 判断是否可以导出当前可操作的DWG文档，可操作是指图纸元素存储在系统（e-dna）格式中
    /// </summary>
    /// <returns>true时，调用Draw.area#export_dwg导出当前DWG，false时调用Draw.Area#!reload_dwg重新导入当前DWG</returns>
    public unsafe Boolean CanConvertDWG() { if (area_proxy_ != null) { return area_can_export_dwg(area_proxy_->proxy); } return false; }
    /// <summary>
    /// 清空绘图区
    /// </summary>
    public unsafe void Clear() { if (area_proxy_ != null) { area_clear(area_proxy_->proxy); } }
    #endregion
    #region 背景设置
    /// <summary>
    /// Each overload forwards to the four-argument CreateBackground, passing 0 for any width or
    /// height it omits and true for the final flag.
    /// </summary>
    public Element CreateBackground(String path) { return CreateBackground(path, 0, 0, true); }
    public Element CreateBackground(String path, double width) { return CreateBackground(path, width, 0, true); }
    public Element CreateBackground(String path, double width, double height) { return CreateBackground(path, width, height, true); }
    /// <summary>
    /// 清空背景
    /// </summary>
    public unsafe void ClearBackground() { if (area_proxy_ != null) { area_clear_background(area_proxy_->proxy); } }
    #endregion
    #region 图片元素
    /// <summary>
    /// Each overload forwards to the four-argument CreateImage, passing 0 for an omitted size. The
    /// final flag is false unless the Boolean overload supplies it; for example, CreateImage(path,
    /// 200) becomes CreateImage(path, 200, 0, false). Overload resolution tells the int and Boolean
    /// forms apart by argument type.
    /// </summary>
    public Element CreateImage(String path) { return CreateImage(path, 0, 0, false); }
    public Element CreateImage(String path, Boolean ungroup) { return CreateImage(path, 0, 0, ungroup); }
    public Element CreateImage(String path, int width) { return CreateImage(path, width, 0, false); }
    public Element CreateImage(String path, int width, int height) { return CreateImage(path, width, height, false); }
    #endregion
    #region 文字元素
    /// <summary>
    /// Both overloads forward to the eleven-argument CreateTextElement, passing false for each
    /// trailing Boolean they do not take.
    /// </summary>
    public Element CreateTextElement(String text, double left, double top, double width, double height, int color, int fontSize, String fontName, int orientation) { return CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, false, false); }
    public Element CreateTextElement(String text, double left, double top, double width, double height, int color, int fontSize, String fontName, int orientation, Boolean fontBold) { return CreateTextElement(text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, false); }
    #endregion
    #region elment
    /// <summary>
    /// 增加图元
    /// </summary>
    public unsafe void AddElement(Element element) { if (area_proxy_ != null) { area_add_element(area_proxy_->proxy, element.native_handle()); } }
    /// <summary>
    /// 移除图元
    /// </summary>
    public unsafe void RemoveElement(Element element) { if (area_proxy_ != null) { area_remove_element(area_proxy_->proxy, element.native_handle()); } }
    /// <summary>
    /// 删除图元
    /// </summary>
    public unsafe void DeleteElement(Element element) { if (area_proxy_ != null) { area_remove_element (area_proxy_->proxy, element.native_handle()); } }
    #endregion
    #region 图标操作
    /// <summary>
    /// 放大组态图。
    /// </summary>
    public unsafe void ZoomIn() { if (area_proxy_ != null) { area_zoom_in(area_proxy_->proxy); } }
    /// <summary>
    /// 缩小组态图
    /// </summary>
    public unsafe void ZoomOut() { if (area_proxy_ != null) { area_zoom_out(area_proxy_->proxy); } }
    /// <summary>
    /// 缩放全图使可见。
    /// </summary>
    public unsafe void ZoomFull() { if (area_proxy_ != null) { area_zoom_full(area_proxy_->proxy); } }
    /// <summary>
    /// Forwards with 0 as the second argument of the two-argument ZoomIcon.
    /// </summary>
    public void ZoomIcon(Icon icon) { ZoomIcon(icon, 0); }
    public unsafe void BringSelectedIntoView() { if (area_proxy_ != null) { area_bring_selected_into_view(area_proxy_->proxy); } }
    /// <summary>
    /// 复位带动画的图标
    /// </summary>
    public unsafe void AnimationReset() { if (area_proxy_ != null) { area_animation_reset(area_proxy_->proxy); } }
    /// <summary>
    /// 执行动作
    /// </summary>
    public unsafe void ExecuteAction(ToolActionEnum action) { if (area_proxy_ != null) { area_execute_action(area_proxy_->proxy, (global::Draw.ToolActionEnum)action, 0); } }
    /// <summary>
    /// 对全部图元规范化，以使图元的当前尺寸与全局尺寸样式一致
    /// </summary>
    /// <param name="width">规范后宽度</param>
    /// <param name="height">规范后高度</param>
    public unsafe void Normalize(int width, int height) { if (area_proxy_ != null) { area_normalize(area_proxy_->proxy, width, height); } }
    /// <summary>
    /// 撤销上一操作
    /// </summary>
    public unsafe void Undo() { if (area_proxy_ != null) { area_undo(area_proxy_->proxy); } }
    /// <summary>
    /// 判断是否可以撤销
    /// </summary>
    public unsafe Boolean CanUndo() { if (area_proxy_ != null) { return area_can_undo(area_proxy_->proxy); } return false; }
    /// <summary>
    /// 重做被撤销的操作
    /// </summary>
    public unsafe void Redo() { if (area_proxy_ != null) { area_redo(area_proxy_->proxy); } }
    /// <summary>
    /// 判断是否可以重做
    /// </summary>
    public unsafe Boolean CanRedo() { if (area_proxy_ != null) { return area_can_redo(area_proxy_->proxy); } return false; }
    /// <summary>
    /// 清空撤销重做队列
    /// </summary>
    public unsafe void ClearUndoRedo() { if (area_proxy_ != null) { area_clear_undo_redo(area_proxy_->proxy); } }
    /// <summary>
    /// 完成初始化，应该在组态图创建后第一次布局时调用此方法
    /// </summary>
    public unsafe void PostInitialize() { if (area_proxy_ != null) { area_post_initialize(area_proxy_->proxy); } }
    /// <summary>
    /// 设置选中矢量图的宽度
    /// </summary>
    /// <param name="width">宽度</param>
    public unsafe void SetSelectIconWidth(double width) { if (area_proxy_ != null) { area_set_select_width(area_proxy_->proxy, width); } }
    /// <summary>
    /// 删除选中的矢量图
    /// </summary>
    public unsafe void SelectElementDelete() { if (area_proxy_ != null) { area_select_element_delete(area_proxy_->proxy); } }
    #endregion
    #region elment
    /// <summary>
    /// 取得主画布上的指定序号的图元
    /// </summary>
    /// <param name="index">序号</param>
    /// <returns>图元指针，可能为null</returns>
    public unsafe Element GetElement(uint index) { if (area_proxy_ != null) { return CreateElement(area_get_element(area_proxy_->proxy, index)); } return null; }
    /// <summary>
    /// 取得背景上的指定序号的图元
    /// </summary>
    /// <param name="index">序号</param>
    /// <returns>图元指针，可能为null</returns>
    public unsafe Element GetDrawElement(uint index) { if (area_proxy_ != null) { return CreateElement(area_get_draw_element(area_proxy_->proxy, index)); } return null; }
    /// <summary>
    /// 取得选定区域中指定序号的图元
    /// </summary>
    /// <param name="index">序号</param>
    /// <returns>图元指针，可能为null</returns>
    public unsafe Element GetSelectedElement(uint index) { if (area_proxy_ != null) { return CreateElement(area_get_selected_element(area_proxy_->proxy, index)); } return null; }
    #endregion
    #region 区域操作
    /// <summary>
    /// 测式该点是否位于不可见区域，该方法留待模拟状态使用
    /// </summary>
    public unsafe Boolean IsPointInsideTransparentArea(double x, double y) { if (area_proxy_ != null) { return area_is_point_inside_transparent_area(area_proxy_->proxy, x, y); } return false; }
    #endregion
    #endregion
    #region CLR属性
    /// <summary>
    /// 判断绘图区域是否已创建可见编辑窗口
    /// </summary>
    public unsafe Boolean IsCreated { get { return area_proxy_ != null; } }
    /// <summary>
    /// 获取或设置背景颜色，以BGR方式表达
    /// </summary>
    public unsafe int BackgroundColor {
        // The native value is unsigned and is cast to int, which in the default unchecked context
        // keeps the bits, so a value above int.MaxValue reads back as negative. With BGR ordering,
        // pure red is 0x0000FF. When no area exists the getter returns 0, which is black.
        get { if (area_proxy_ == null) { return 0; } return (int)area_background_color(area_proxy_->proxy); }
        // A negative int is passed bit-for-bit as a large unsigned value, matching the getter's
        // conversion in reverse. Values set before the area exists are dropped, not stored.
        set { if (area_proxy_ != null) { area_background_color2(area_proxy_->proxy, (uint)value); } }
    }
    /// <summary>
    /// 获取或设置前景颜色，以BGR方式表达
    /// </summary>
    public unsafe int ForegroundColor {
        get { if (area_proxy_ == null) { return 0; } return (int)area_foreground_color(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_foreground_color2(area_proxy_->proxy, (uint)value); } }
    }
    /// <summary>
    /// 获取画布上图元的数量
    /// </summary>
    public unsafe UInt32 ElementCount { get { if (area_proxy_ != null) { return area_element_count(area_proxy_->proxy); } return 0; } }
    /// <summary>
    /// 获取画布上背景图元的数量
    /// </summary>
    public unsafe UInt32 BackgroundCount { get { if (area_proxy_ != null) { return area_background_count(area_proxy_->proxy); } return 0; } }
    /// <summary>
    /// 获取画布上图元的数量
    /// </summary>
    public unsafe UInt32 DrawElementCount { get { if (area_proxy_ != null) { return area_draw_element_count(area_proxy_->proxy); } return 0; } }
    /// <summary>
    /// 获取画布上矢量图的数量
    /// </summary>
    public unsafe UInt32 IconCount { get { if (area_proxy_ != null) { return area_icon_count(area_proxy_->proxy); } return 0; } }
    /// <summary>
    /// 获取选中图元的数量
    /// </summary>
    public unsafe UInt32 SelectedElementCount { get { if (area_proxy_ != null) { return area_selected_element_count(area_proxy_->proxy); } return 0; } }
    /// <summary>
    /// 判断是否选中了图标
    /// </summary>
    public unsafe Boolean IsIconSelected { get { if (area_proxy_ != null) { return area_is_icon_selected(area_proxy_->proxy); } return false; } }
    /// <summary>
    /// When no area exists this reports PT_ALL instead of asking the native side.
    /// </summary>
    public unsafe PropType SelectedElementCombinedEditablePropertyMask { get { if (area_proxy_!=null) { return (PropType)area_selected_combined_editable_property_mask(area_proxy_->proxy); } return PropType.PT_ALL; } }
    /// <summary>
    /// 获取当前开发工具
    /// </summary>
    public unsafe ToolEnum Tool { get { if (area_proxy_ != null) { return (ToolEnum)area_tool(area_proxy_->proxy); } return ToolEnum.T_VIEW; } set { if (area_proxy_ != null) { area_tool2(area_proxy_->proxy, (int)value); } } }
    /// <summary>
    /// 获取或设置是否显示网格
    /// </summary>
    public unsafe Boolean Grid {
        get { if (area_proxy_ != null) { return area_grid(area_proxy_->proxy); } return false; }
        set { if (area_proxy_ != null) { area_grid2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置当前线条颜色(BGR方式表示）
    /// </summary>
    public unsafe int LineColor {
        // Follows the same BGR int/uint round trip and the same 0 fallback as BackgroundColor.
        get { if (area_proxy_ == null) { return 0; } return (int)area_line_color(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_line_color2(area_proxy_->proxy, (uint)value); } }
    }
    /// <summary>
    /// 获取或设置当前线条类型，当为LS_NULL时，表示线条不可见
    /// </summary>
    public unsafe LineStyleEnum LineStyle {
        // Without an area the getter reports LS_SOLID, not LS_NULL. The enums are converted
        // through int in both directions, so the managed and native members must share numeric
        // values.
        get { if (area_proxy_ == null) { return LineStyleEnum.LS_SOLID; } return (LineStyleEnum)area_line_style(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_line_style2(area_proxy_->proxy, (int)value); } }
    }
    /// <summary>
    /// 获取或设置当前线条宽度
    /// </summary>
    public unsafe double LineWidth {
        get { if (area_proxy_ == null) { return 0; } return (double)area_line_width(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_line_width2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置当前填充颜色(BGR方式表示）
    /// </summary>
    public unsafe int FillColor {
        get { if (area_proxy_ == null) { return 0; } return (int)area_fill_color(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_fill_color2(area_proxy_->proxy, (uint)value); } }
    }
    /// <summary>
    /// 获取或设置填充时的透明度，该属性由区域对象暂存，并经系列样式应用后复制给矢量图
    /// </summary>
    public unsafe Boolean FillOpacity {
        // Without an area the getter returns false. As with all these setters, a value written
        // before creation is lost.
        get { if (area_proxy_ == null) { return false; } return (Boolean)area_fill_opacity(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_fill_opacity2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置当前填充类型，为<c>FS_NULL</c>时表示不填充
    /// </summary>
    public unsafe FillStyleEnum FillStyle {
        // The native value is converted through int to the enum, and the setter goes enum to int
        // to uint. The fallback is FS_NULL, meaning no fill.
        get { if (area_proxy_ == null) { return FillStyleEnum.FS_NULL; } return (FillStyleEnum)(int)area_fill_style(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_fill_style2(area_proxy_->proxy, (uint)(int)value); } }
    }
    /// <summary>
    /// 获取或设置当前阴影类型，为<c>PS_NONE</c>时表示无阴影
    /// </summary>
    public unsafe HatchStyleEnum HatchStyle {
        // The fallback is PS_NONE. The conversion to and from int relies on the managed and native
        // enum members having equal values.
        get { if (area_proxy_ == null) { return HatchStyleEnum.PS_NONE; } return (HatchStyleEnum)area_hatch_style(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_hatch_style2(area_proxy_->proxy, (int)value); } }
    }
    #region 字体属性
    /// <summary>
    /// 获取或设置字体
    /// </summary>
    public Font AreaFont {
        // Builds a System.Drawing.Font from the separate native font properties, so each read
        // makes several native calls.
        get {
            FontStyle fs = FontStyle.Regular;
            // Bold decides the starting style, and italic, underline and strikeout are then ORed
            // in. For example, bold with underline gives Bold|Underline.
            FontStyle st = (FontBold ? FontStyle.Bold : FontStyle.Regular);
            fs=st;
            if (FontItalic) { fs = fs | FontStyle.Italic; }
            if (FontUnderline) { fs = fs | FontStyle.Underline; }
            if (FontStrikeOut) { fs = fs | FontStyle.Strikeout; }
            // The height is used as the em size in points, which matches the setter writing
            // SizeInPoints. Read this only after the area exists: otherwise the name is empty and
            // the size 0, and the Font constructor rejects a size of 0.
            return new Font(AreaFontName, (float)AreaFontHeight, fs);
        }
        // Splits the font into six separate property writes, each a separate native call that is
        // skipped when no area exists. A null value throws at the first member access.
        set {
            this.AreaFontName = value.Name;
            // SizeInPoints is used instead of Size, so fonts measured in other units still
            // round-trip through AreaFont as points.
            this.AreaFontHeight = value.SizeInPoints;
            this.FontBold = value.Bold;
            this.FontItalic = value.Italic;
            this.FontUnderline = value.Underline;
            this.FontStrikeOut = value.Strikeout;
        }
    }
    /// <summary>
    /// 获取或设置字体名称
    /// </summary>
    public unsafe String AreaFontName {
        // Without an area this returns an empty string instead of null.
        get {
            if (area_proxy_ == null) { return String.Empty; }
            // The result points to a native wide string whose layout is read directly, without
            // copying through a marshaler.
            std.wstring* f = area_font_name(area_proxy_->proxy);
            char* p = (char*)f;
            // The capacity field picks where the characters live. Below 8, they sit in the inline
            // buffer at the start of the object, which is why p starts as f. At 8 or more, Bx.Ptr
            // points to a separate buffer. For example, a 5-character name stays inline, while a
            // 15-character one is reached through the pointer.
            if (f->Res >= 8) { p = (char*)(f->Bx.Ptr); }
            // The String(char*) constructor copies up to the first null character, so this depends
            // on the native string being null-terminated.
            return new String(p);
        }
        // The managed string goes straight to the native setter. Nothing happens when no area
        // exists.
        set { if (area_proxy_ != null) { area_font_name2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置区域字体大小
    /// </summary>
    public unsafe double AreaFontHeight {
        // Both the getter and setter use double, and the getter falls back to 0 when no area
        // exists.
        get { if (area_proxy_ == null) { return 0; } return (double)area_font_height(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_font_height2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置区域字体加粗属性
    /// </summary>
    public unsafe Boolean FontBold {
        get { if (area_proxy_ == null) { return false; } return (Boolean)area_font_bold(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_font_bold2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置区域字体倾斜属性
    /// </summary>
    public unsafe Boolean FontItalic {
        get { if (area_proxy_ == null) { return false; } return (Boolean)area_font_italic(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_font_italic2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置区域字体下划线属性
    /// </summary>
    public unsafe Boolean FontUnderline {
        get { if (area_proxy_ == null) { return false; } return (Boolean)area_font_underline(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_font_underline2(area_proxy_->proxy, value); } }
    }
    /// <summary>
    /// 获取或设置区域字体删除线属性
    /// </summary>
    public unsafe Boolean FontStrikeOut {
        get { if (area_proxy_ == null) { return false; } return (Boolean)area_font_strike_out(area_proxy_->proxy); }
        set { if (area_proxy_ != null) { area_font_strike_out2(area_proxy_->proxy, value); } }
    }
    #endregion
    /// <summary>
    /// 返回绘图区域的持有窗口（HWND）
    /// </summary>
    public unsafe IntPtr native_handle { get { if (area_proxy_ == null) { return IntPtr.Zero; } return new IntPtr(area_proxy_->proxy); } }
  #endregion
    #region 立即执行的事件
    /// <summary>
    /// Each handler wraps the native pointer in an IntPtr inside the event arguments and raises the
    /// public event. The null-conditional Invoke reads the delegate once, so an event with no
    /// subscribers is skipped without throwing.
    /// </summary>
    private unsafe void OnMouseEnter(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseEnter?.Invoke (this, ev); }
    private unsafe void OnMouseExit(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseExit?.Invoke (this, ev); }
    private unsafe void OnMouseLButtonDown(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseLeftButtonDown?.Invoke (this, ev); }
    private unsafe void OnMouseLButtonUp(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseLeftButtonUp?.Invoke (this, ev); }
    private unsafe void OnMouseLButtonDblClick(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseLeftButtonDoubleClick?.Invoke (this, ev); }
    private unsafe void OnMouseRButtonDown(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseRightButtonDown?.Invoke (this, ev); }
    private unsafe void OnMouseRButtonUp(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseRightButtonUp?.Invoke (this, ev); }
    private unsafe void OnMouseRButtonDblClick(void* value) { MouseEventArgs ev = new MouseEventArgs(new IntPtr(value)); MouseRightButtonDoubleClick?.Invoke (this, ev); }
    /// <summary>
    /// The middle-button handlers have empty bodies, so middle-button input raises no managed
    /// event.
    /// </summary>
    private unsafe void OnMouseMButtonDown(void* value) { }
    private unsafe void OnMouseMButtonUp(void* value) { }
    private unsafe void OnMouseMButtonDblClick(void* value) { }
    private unsafe void OnKeyDown(void* value) { KeyEventArgs ev = new KeyEventArgs(new IntPtr(value)); KeyDown?.Invoke (this, ev); }
    private unsafe void OnKeyUp(void* value) { KeyEventArgs ev = new KeyEventArgs(new IntPtr(value)); KeyUp?.Invoke (this, ev); }
    private unsafe void OnKeyPress(void* value) { KeyEventArgs ev = new KeyEventArgs(new IntPtr(value)); KeyPress?.Invoke (this, ev); }
    /// <summary>
    /// These parameterless handlers match CallBack0 and raise their events with EventArgs.Empty.
    /// </summary>
    private void OnSelectionChange() { SelectionChange?.Invoke (this, EventArgs.Empty); }
    private void OnGotFocus() { GotFocus?.Invoke (this, EventArgs.Empty); }
    private void OnUndoRedoChange() { UndoRedoChange?.Invoke (this, EventArgs.Empty); }
    #endregion
    #region 普通方法
    /// <summary>
    /// Casts the proxy handle to the native area type without checking for null, so call it only
    /// while area_proxy_ is not null.
    /// </summary>
    private unsafe global::Draw.Area* area() { return (global::Draw.Area *)(area_proxy_->proxy); }
    #endregion
    #region 内部方法
    /// <summary>
    /// 内部使用的释放方法
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      // Native resources are released only when disposing is true; Dispose(false) does nothing.
      if (disposing) {
        Destroy ();
      }
    }
    /// <summary>
    /// Releases the native area through Destroy. Calling it more than once is harmless because
    /// Destroy resets the pointer.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      // Tells the runtime not to run a finalizer for this object, since cleanup has already been
      // done.
      System.GC.SuppressFinalize(this);
    }
#endregion
    /// <summary>
    /// These are the native callback signatures: CallBack0 takes nothing, CallBack1 receives a raw
    /// data pointer, and CallBack2 also returns a Boolean.
    /// </summary>
    private delegate void CallBack0 ();
    private unsafe delegate void CallBack1 (void *data);
    /// <summary>
    /// Marshals CallBack2's Boolean result as a single byte rather than the default four-byte Win32
    /// BOOL, which is the size the native caller reads.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe delegate Boolean CallBack2 (void *data);
  }
}
