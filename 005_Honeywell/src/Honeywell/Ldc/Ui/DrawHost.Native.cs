namespace Honeywell.Ldc.Ui {
    using System;
    using System.Runtime.InteropServices;

    public partial class DrawHost {
        /// <summary>
        /// Creates the engine inside the host's parent window and relays its events; the area's
        /// window is the hosted window.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent) {
            draw_ = new Draw();
            draw_.Created += OnCreated;
            draw_.IconCreate += OnIconCreate;
            draw_.IconUpdate += OnIconUpdate;
            draw_.IconDelete += OnIconDelete;
            draw_.IconRestore += OnIconRestore;
            draw_.MouseEnter += OnMouseEnter;
            draw_.MouseExit += OnMouseExit;
            draw_.MouseLeftButtonDown += OnMouseLeftButtonDown;
            draw_.MouseLeftButtonUp += OnMouseLeftButtonUp;
            draw_.MouseLeftButtonDoubleClick += OnMouseLeftButtonDoubleClick;
            draw_.MouseRightButtonDown += OnMouseRightButtonDown;
            draw_.MouseRightButtonUp += OnMouseRightButtonUp;
            draw_.MouseRightButtonDoubleClick += OnMouseRightButtonDoubleClick;
            draw_.KeyDown += OnKeyDown;
            draw_.KeyUp += OnKeyUp;
            draw_.KeyPress += OnKeyPress;
            draw_.SelectionChange += OnSelectionChange;
            draw_.UndoRedoChange += OnUndoRedoChange;
            draw_.GotFocus += OnGotFocus;
            // Handlers are attached before Create, so Created reaches the subscribers of this host.
            draw_.Create(hwndParent.Handle, 0, 0, Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight));
            return new HandleRef(this, draw_.native_handle);
        }
    }
}
