using System;
using System.Runtime.InteropServices;
using std;
using ManagedUtilities;

namespace SoftwareUpdate
{
    public struct ConvertUtil
    {
        public unsafe static Guid FromGUID(_GUID* id)
        {
            uint data1 = *((uint*)id);
            ushort data2 = *((ushort*)(((byte*)id) + 4));
            ushort data3 = *((ushort*)(((byte*)id) + 6));
            byte* ptr8 = ((byte*)id) + 8;
            Guid guid = new Guid(data1, data2, data3, ptr8[0], ptr8[1],
                ptr8[2], ptr8[3], ptr8[4], ptr8[5], ptr8[6], ptr8[7]);
            return guid;
        }

        public unsafe static void MarshalString(string s, wstring* os)
        {
            IntPtr chars = Marshal.StringToHGlobalUni(s);
            char* chp = (char*)chars.ToPointer();
            uint size = 0;

            if (*chp != 0)
            {
                char* e = chp;

                while (*((ushort*)e) != 0)
                    e = (char*)(((byte*)e) + 2);
                size = (uint)((int)(((byte*)e) - ((byte*)chp)) / 2);
            }
            os->assign(chp, size);
            Marshal.FreeHGlobal(new IntPtr(chp));
        }

        public static DateTime FromTime64Secs(Int64 time_s)
        {
            Int64 timeTicks = time_s *  10000000;
            DateTime dateTime = new DateTime(timeTicks);
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0);
            dateTime = dateTime.AddTicks(baseTime.Ticks);
            dateTime = dateTime.ToLocalTime();
            return dateTime;
        }
    }
}
