#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static Draw.Exports;
namespace Honeywell.Ldc.Ui {
  public partial class Draw {
    #region 创建
    /// <summary>
    /// 创建绘图区域，parent为IntPtr.Zero时不创建窗口，只在内存中绘图
    /// </summary>
    public unsafe void Create(IntPtr parent, int left, int top, int width, int height) {
      // A second Create on the same object is ignored; the first area stays.
      if (area_proxy_ != null) { return; }
      // The proxy is allocated natively with room for one AreaProxy. It is kept in area_proxy_ and
      // is not freed here.
      AreaProxy* proxy = (AreaProxy*)new_((uint)sizeof(AreaProxy));
      // A parent of IntPtr.Zero gives an area that draws only in memory, with no window.
      area_create(proxy, parent.ToPointer(), left, top, width, height);
      // The delegates are kept in their fields before their pointers go to the area, see the
      // field comment.
      on_icon_create_ = new CallBack2(OnIconCreate);
      on_icon_update_ = new CallBack1(OnIconUpdate);
      on_icon_delete_ = new CallBack1(OnIconDelete);
      on_icon_restore_ = new CallBack2(OnIconRestore);
      on_mouse_enter_ = new CallBack1(OnMouseEnter);
      on_mouse_exit_ = new CallBack1(OnMouseExit);
      on_mouse_lbutton_down_ = new CallBack1(OnMouseLButtonDown);
      on_mouse_lbutton_up_ = new CallBack1(OnMouseLButtonUp);
      on_mouse_lbutton_dbl_click_ = new CallBack1(OnMouseLButtonDblClick);
      on_mouse_rbutton_down_ = new CallBack1(OnMouseRButtonDown);
      on_mouse_rbutton_up_ = new CallBack1(OnMouseRButtonUp);
      on_mouse_rbutton_dbl_click_ = new CallBack1(OnMouseRButtonDblClick);
      on_mouse_mbutton_down_ = new CallBack1(OnMouseMButtonDown);
      on_mouse_mbutton_up_ = new CallBack1(OnMouseMButtonUp);
      on_mouse_mbutton_dbl_click_ = new CallBack1(OnMouseMButtonDblClick);
      on_key_down_ = new CallBack1(OnKeyDown);
      on_key_up_ = new CallBack1(OnKeyUp);
      on_key_press_ = new CallBack1(OnKeyPress);
      on_selection_change_ = new CallBack0(OnSelectionChange);
      on_undo_redo_change_ = new CallBack0(OnUndoRedoChange);
      on_got_focus_ = new CallBack0(OnGotFocus);
      // Each delegate's position is its event number. Reordering this list would attach handlers
      // to the wrong events.
      Delegate[] callbacks = { on_icon_create_, on_icon_update_, on_icon_delete_, on_icon_restore_, on_mouse_enter_, on_mouse_exit_,
        on_mouse_lbutton_down_, on_mouse_lbutton_up_, on_mouse_lbutton_dbl_click_, on_mouse_rbutton_down_, on_mouse_rbutton_up_, on_mouse_rbutton_dbl_click_,
        on_mouse_mbutton_down_, on_mouse_mbutton_up_, on_mouse_mbutton_dbl_click_, on_key_down_, on_key_up_, on_key_press_,
        on_selection_change_, on_undo_redo_change_, on_got_focus_ };
      // The array follows the order of global::Draw.AreaEvent.
      for (int i = 0; i < callbacks.Length; i++) { area_callback(proxy->proxy, (global::Draw.AreaEvent)i, Marshal.GetFunctionPointerForDelegate(callbacks[i])); }
      // area_proxy_ is set only after every callback is registered. Every other member tests it,
      // so until then they do nothing or return null or 0.
      area_proxy_ = proxy;
      // Created is raised only once the area is complete, and only by the first Create.
      Created?.Invoke(this, EventArgs.Empty);
    }
    #endregion
    #region 保存
    /// <summary>
    /// 保存图形到文件
    /// </summary>
    public unsafe void Save(String filePath) { if (area_proxy_ != null) { area_save(area_proxy_->proxy, filePath); } }
    /// <summary>
    /// 保存为WMF文件
    /// </summary>
    public unsafe void SaveWmf(String filePath, int width, int height) { if (area_proxy_ != null) { area_save_wmf(area_proxy_->proxy, filePath, width, height); } }
    /// <summary>
    /// 把目录中的DWG文件转换为DXF文件，不需要绘图区域
    /// </summary>
    public Boolean ConvertDWGToDXF(String dwgDirectory, String dxfDirectory) { return convert_dwg_to_dxf(dwgDirectory, dxfDirectory); }
    #endregion
    #region 背景设置
    /// <summary>
    /// 设置背景图片，center为true时居中
    /// </summary>
    public unsafe Element CreateBackground(String path, double width, double height, Boolean center) { if (area_proxy_ != null) { return CreateElement(area_create_background(area_proxy_->proxy, path, width, height, center)); } return null; }
    /// <summary>
    /// 取得指定序号的背景图元
    /// </summary>
    public unsafe Element GetBackground(uint index) { if (area_proxy_ != null) { return CreateElement(area_get_background(area_proxy_->proxy, index)); } return null; }
    #endregion
    #region 图片元素
    /// <summary>
    /// 插入图片或图形文件，ungroup为true时图形文件的图元逐个加入，否则作为一个组合
    /// </summary>
    public unsafe Element CreateImage(String path, double width, double height, Boolean ungroup) { if (area_proxy_ != null) { return CreateElement(area_create_image(area_proxy_->proxy, path, width, height, ungroup)); } return null; }
    #endregion
    #region 文字元素
    /// <summary>
    /// 创建文字图元，颜色以BGR方式表达
    /// </summary>
    public unsafe Element CreateTextElement(String text, double left, double top, double width, double height, int color, int fontSize, String fontName, int orientation, Boolean fontBold, Boolean fontItalic) {
      // Before Create, no element is made and null is returned.
      if (area_proxy_ == null) { return null; }
      return CreateElement(area_create_text(area_proxy_->proxy, text, left, top, width, height, color, fontSize, fontName, orientation, fontBold, fontItalic));
    }
    #endregion
    #region 矢量图
    /// <summary>
    /// 创建矢量图；没有标题和图片时为矩形矢量图，宽高为0时取选中宽度。IconCreate取消时返回null
    /// </summary>
    public Icon CreateIcon() { return CreateIcon(0, 0, 0, 0); }
    /// <summary>
    /// The first argument true, with an empty caption and image, asks for a rectangle icon. Zero
    /// width and height take the selected width.
    /// </summary>
    public unsafe Icon CreateIcon(double left, double top, double width, double height) { if (area_proxy_ != null) { return CreateElement(area_create_icon(area_proxy_->proxy, true, String.Empty, String.Empty, left, top, width, height)) as Icon; } return null; }
    public Icon CreateIcon(String caption, String imagePath) { return CreateIcon(caption, imagePath, 0, 0, 0, 0); }
    /// <summary>
    /// The height is left 0, so the icon comes out square.
    /// </summary>
    public Icon CreateIcon(String caption, String imagePath, double left, double top, double width) { return CreateIcon(caption, imagePath, left, top, width, 0); }
    /// <summary>
    /// The first argument false makes an icon with a caption and an image. The result is null if
    /// IconCreate cancels it.
    /// </summary>
    public unsafe Icon CreateIcon(String caption, String imagePath, double left, double top, double width, double height) { if (area_proxy_ != null) { return CreateElement(area_create_icon(area_proxy_->proxy, false, caption, imagePath, left, top, width, height)) as Icon; } return null; }
    /// <summary>
    /// 取得指定序号的矢量图
    /// </summary>
    public unsafe Icon GetIcon(uint index) { if (area_proxy_ != null) { return CreateElement(area_get_icon(area_proxy_->proxy, index)) as Icon; } return null; }
    /// <summary>
    /// 缩放至矢量图并选中它，scale_percent为0时保持当前比例
    /// </summary>
    public unsafe void ZoomIcon(Icon icon, double scale_percent) { if (area_proxy_ != null && icon != null) { area_zoom_icon(area_proxy_->proxy, icon.native_handle(), scale_percent); } }
    #endregion
    #region 字体
    /// <summary>
    /// 一次设置区域字体
    /// </summary>
    public void SetFont(String name, double height, Boolean bold, Boolean italic, Boolean underline, Boolean strikeOut) {
      // Each value goes through its own property setter, so they are applied one at a time in this
      // order.
      AreaFontName = name;
      AreaFontHeight = height;
      FontBold = bold;
      FontItalic = italic;
      FontUnderline = underline;
      FontStrikeOut = strikeOut;
    }
    #endregion
    #region 提取
    /// <summary>
    /// 从图形文件中提取与条件匹配的图元，结果追加到matchList
    /// </summary>
    public unsafe void Extract(List<ExtractMatch> matchList, String fileName, List<ExtractCriteria> criteriaList) {
      // This holds one pointer per criterion, each pointing to the native object behind that
      // criterion. With no criteria the array is empty.
      global::Draw.ExtractCriteria** criteria = stackalloc global::Draw.ExtractCriteria*[criteriaList.Count];
      for (int i = 0; i < criteriaList.Count; i++) { criteria[i] = (global::Draw.ExtractCriteria*)criteriaList[i].NativeHandle.ToPointer(); }
      // A first pass counts the matches, a second fills that many new ExtractMatch objects.
      int count = extract(fileName, criteria, criteriaList.Count, null, 0);
      // With no match, matchList is left unchanged and no second pass runs.
      if (count == 0) { return; }
      ExtractMatch[] found = new ExtractMatch[count];
      global::Draw.ExtractMatch** matches = stackalloc global::Draw.ExtractMatch*[count];
      // Each new ExtractMatch's own native object becomes the slot that the second pass fills.
      for (int i = 0; i < count; i++) { found[i] = new ExtractMatch(); matches[i] = (global::Draw.ExtractMatch*)found[i].NativeHandle.ToPointer(); }
      extract(fileName, criteria, criteriaList.Count, matches, count);
      // The matches are added to what matchList already holds; nothing is replaced.
      matchList.AddRange(found);
    }
    #endregion
    #region CLR属性
    /// <summary>
    /// 获取绘图区宽度
    /// </summary>
    public unsafe int AreaWidth { get { if (area_proxy_ != null) { return area_width(area_proxy_->proxy); } return 0; } }
    /// <summary>
    /// 获取绘图区高度
    /// </summary>
    public unsafe int AreaHeight { get { if (area_proxy_ != null) { return area_height(area_proxy_->proxy); } return 0; } }
    #endregion
    #region 矢量图事件
    /// <summary>
    /// The create and restore callbacks return Cancel, so a handler can stop the icon.
    /// </summary>
    private unsafe Boolean OnIconCreate(void* value) { IconEventArgs ev = new IconEventArgs(new IntPtr(value)); IconCreate?.Invoke(this, ev); return ev.Cancel; }
    /// <summary>
    /// Update and delete cannot be cancelled, so any Cancel set by a handler is ignored.
    /// </summary>
    private unsafe void OnIconUpdate(void* value) { IconEventArgs ev = new IconEventArgs(new IntPtr(value)); IconUpdate?.Invoke(this, ev); }
    private unsafe void OnIconDelete(void* value) { IconEventArgs ev = new IconEventArgs(new IntPtr(value)); IconDelete?.Invoke(this, ev); }
    private unsafe Boolean OnIconRestore(void* value) { IconEventArgs ev = new IconEventArgs(new IntPtr(value)); IconRestore?.Invoke(this, ev); return ev.Cancel; }
    #endregion
    #region 内部方法
    /// <summary>
    /// Wraps an element pointer: icons as Icon, everything else as Element, null as null.
    /// </summary>
    private unsafe Element CreateElement(global::Draw.IElement* element) {
      if (element == null) { return null; }
      // The element's native type decides the wrapper. CreateIcon's "as Icon" therefore gives null
      // for any other type.
      ElementTypeEnum type = (ElementTypeEnum)element_type(element);
      // Both plain icons and rectangle icons are wrapped as Icon.
      if (type == ElementTypeEnum.ET_ICON || type == ElementTypeEnum.ET_ICON_RECT) { return new Icon(new IntPtr(element)); }
      return new Element(new IntPtr(element));
    }
    #endregion
  }
}
