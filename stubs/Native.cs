// Stand-in for the native types that ConvertUtil converts: the Windows _GUID,
// std::wstring (std.l) and the helper that assigns chars to a std::wstring.
using System;
using System.Runtime.InteropServices;

public unsafe struct _GUID
{
    public uint Data1;
    public ushort Data2;
    public ushort Data3;
    public fixed byte Data4[8];
}

public static unsafe class ostream_helper
{
    public static void fl(std.l* os, char* chars, uint size)
    {
        int bytes = (int)size * 2;
        IntPtr buffer = new IntPtr(os->mChars);
        buffer = buffer == IntPtr.Zero ? Marshal.AllocHGlobal(bytes + 2) : Marshal.ReAllocHGlobal(buffer, new IntPtr(bytes + 2));
        os->mChars = (char*)buffer.ToPointer();
        Buffer.MemoryCopy(chars, os->mChars, bytes, bytes);
        os->mChars[size] = '\0';
        os->mSize = size;
    }
}

namespace std
{
    public unsafe struct l
    {
        public char* mChars;
        public uint mSize;

        public override string ToString()
        {
            return new string(mChars, 0, (int)mSize);
        }
    }
}
