/*
 * A ListView that draws through a double buffer and repaints itself on vertical scrolling. The
 * constructor turns buffering on, and if that throws it releases the base control before it
 * rethrows the exception.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using System.Runtime.ExceptionServices;

namespace SoftwareUpdate
{
    public class BufferedListView : ListView
    {
        private System.ComponentModel.Container components;

        public BufferedListView()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                // This releases the control's handle and resources before the exception leaves the
                // constructor.
                base.Dispose(true);
                throw;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    // The base dispose runs in the finally block, so it still happens if disposing
                    // the components throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message msg)
        {
            const int WM_VSCROLL = 0x0115;
            const int WM_MOUSEWHEEL = 0x020A;
            // Invalidating before the default handling queues a repaint of the whole client area.
            // Without it, only the newly scrolled strip would be redrawn.
            if (msg.Msg == WM_VSCROLL || msg.Msg == WM_MOUSEWHEEL)
                Invalidate();
            base.WndProc(ref msg);
        }

        private void InitializeComponent()
        {
            DoubleBuffered = true;
        }
    }
}
