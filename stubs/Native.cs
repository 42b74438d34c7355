// Stand-in for the native types that ConvertUtil converts: the Windows _GUID
// and std::wstring.
using System;
using System.Runtime.InteropServices;

public unsafe struct _GUID
{
    public uint Data1;
    public ushort Data2;
    public ushort Data3;
    public fixed byte Data4[8];
}

namespace std
{
    public unsafe struct wstring
    {
        public char* mChars;
        public uint mSize;

        public void assign(char* chars, uint size)
        {
            int bytes = (int)size * 2;
            IntPtr buffer = new IntPtr(mChars);
            buffer = buffer == IntPtr.Zero ? Marshal.AllocHGlobal(bytes + 2) : Marshal.ReAllocHGlobal(buffer, new IntPtr(bytes + 2));
            mChars = (char*)buffer.ToPointer();
            Buffer.MemoryCopy(chars, mChars, bytes, bytes);
            mChars[size] = '\0';
            mSize = size;
        }

        /// <summary>
        /// std::wstring has no such member; here it builds a managed string from the first mSize
        /// characters.
        /// </summary>
        public override string ToString()
        {
            return new string(mChars, 0, (int)mSize);
        }
    }
}
