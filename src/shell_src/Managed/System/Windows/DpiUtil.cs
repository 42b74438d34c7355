using System;
using System.Drawing;

namespace SoftwareUpdate
{
    public class DpiUtil
    {
        // the window's DPI scale: its horizontal DPI over 96
        public static double GetDpiScale(int hwnd)
        {
            using (Graphics graphics = Graphics.FromHwnd(new IntPtr(hwnd)))
            {
                return graphics.DpiX / 96.0;
            }
        }
    }
}
