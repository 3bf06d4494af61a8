/*
 * Focuses a TextBox whenever it becomes visible, can select all its text on focus, and can keep
 * pulling keyboard focus back to it. The keep-focused mode is shared by all instances through
 * static state. Each visible TextBox is added to one list, and a single one-second timer gives
 * focus to the most recently shown one unless the user is busy elsewhere. Once the list is empty,
 * the timer stops and both statics are reset.
 */
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Threading;
using Selvania.Common.WinApi;


namespace MelveLor.View.Behaviors
{
    /// <summary>
    /// 文本框聚焦的行为的类
    /// </summary>
    public sealed class FocusOnTextBox : Behavior<TextBox>
    {
        TextBox input;

        public bool IsSelectAll { get; set; }

        public bool AlwaysFocused { get; set; }
        public FocusOnTextBox()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.input = this.AssociatedObject;
            this.input.IsVisibleChanged += OnIsVisibleChanged_Focus;

            // Both options are read once at attach, so later changes to them do not hook or unhook
            // these handlers.
            if (IsSelectAll) this.input.GotFocus += Input_GotFocus;
            if (input.Focusable && AlwaysFocused) this.input.IsVisibleChanged += OnIsVisibleChanged_Focus_Always;
        }

        private void Input_GotFocus(object sender, RoutedEventArgs e)
        {
            this.input.SelectAll();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.input.IsVisibleChanged -= OnIsVisibleChanged_Focus;
            this.input.GotFocus -= Input_GotFocus;
            this.input.IsVisibleChanged -= OnIsVisibleChanged_Focus_Always;
        }

        private void OnIsVisibleChanged_Focus(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.input.IsVisible) this.input.Focus();
        }
        static DispatcherTimer? timer;
        static List<TextBox>? inputs;
        private void OnIsVisibleChanged_Focus_Always(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.input.IsVisible)
            {
                // Each show appends the box and hiding removes it, so the last visible box shown
                // is the one that gets focus.
                inputs ??= [];
                inputs.Add(this.input);
                timer ??= TimerHelper.SetInterval(CheckKeyboardFocus, TimeSpan.FromSeconds(1));
            }
            else inputs.Remove(this.input);
        }

        private static void CheckKeyboardFocus()
        {
            if (inputs == null || inputs.Count == 0)
            {
                inputs = null;
                timer.Stop();
                timer = null;
                return;
            }
            if (!Application.Current.MainWindow.IsActive) return;

            // Focus is taken back unless the user is busy. Busy means a focused TextBox has text
            // selected or its caret past the start, a ComboBox dropdown is open or one of its
            // items is focused, or a window on the main window's thread shows a caret.
            var last = inputs.Last();
            var focused = System.Windows.Input.Keyboard.FocusedElement;
            if (focused == null)
            {
                last.Focus();
                return;
            }
            if (focused is TextBox tb)
            {
                if (!string.IsNullOrEmpty(tb.SelectedText) || tb.SelectionStart > 0) return;
            }
            if (focused is ComboBox cb)
            {
                if (cb.IsDropDownOpen) return;
            }
            if (focused is ComboBoxItem) return;
            if (HasCaret) return;

            last.Focus();
        }

        private static bool HasCaret
        {
            get
            {
                var focusWindow = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                uint focusThreadID = User32.GetWindowThreadProcessId(focusWindow, IntPtr.Zero);

                GUITHREADINFO vs = new GUITHREADINFO();
                // GetGUIThreadInfo needs cbSize set to the structure size before the call. A
                // nonzero hwndCaret means a window on that thread owns the caret.
                vs.cbSize = Marshal.SizeOf(vs);
                if (User32.GetGUIThreadInfo(focusThreadID, ref vs))
                {
                    if (vs.hwndCaret != IntPtr.Zero)
                        return true;
                }
                return false;
            }
        }
    }
}
