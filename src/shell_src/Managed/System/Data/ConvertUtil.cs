/*
 * Converts native values into .NET ones: a native GUID structure into a Guid, a managed string
 * into a native wide string, and a count of seconds since 1970 into a local DateTime.
 */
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
            byte* data4 = id->Data4;
            // Data1 to Data3 are passed as they are and the eight Data4 bytes are passed in order,
            // so the field layout carries over unchanged.
            return new Guid(id->Data1, id->Data2, id->Data3, data4[0], data4[1],
                data4[2], data4[3], data4[4], data4[5], data4[6], data4[7]);
        }

        public unsafe static void MarshalString(string s, wstring* os)
        {
            // The copy is null-terminated UTF-16 and is freed after assign, so os must not keep
            // chp.
            IntPtr chars = Marshal.StringToHGlobalUni(s);
            char* chp = (char*)chars.ToPointer();
            uint size = 0;

            if (*chp != 0)
            {
                char* e = chp;

                while (*e != 0)
                    e++;
                // The length counts characters up to the first null, so an empty string gives 0.
                size = (uint)(e - chp);
            }
            os->assign(chp, size);
            Marshal.FreeHGlobal(chars);
        }

        public static DateTime FromTime64Secs(Int64 time_s)
        {
            // Example: 86400 seconds gives 864000000000 ticks; adding the 1970 base ticks gives
            // 1970-01-02 00:00 before the local conversion.
            Int64 timeTicks = time_s * TimeSpan.TicksPerSecond;
            DateTime dateTime = new DateTime(timeTicks);
            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0);
            dateTime = dateTime.AddTicks(baseTime.Ticks);
            dateTime = dateTime.ToLocalTime();
            return dateTime;
        }
    }
}
