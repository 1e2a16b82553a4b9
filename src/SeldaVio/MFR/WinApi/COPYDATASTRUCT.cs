/*
 * Sequential layout keeps the fields in declared order, matching the native Win32 structure.
 */
using System;
using System.Runtime.InteropServices;

namespace SeldaVio.MFR.WinApi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
