/*
 * Opens the Windows shell's Properties dialog for a file. ShowFileProperties fills a
 * SHELLEXECUTEINFO record and passes it to ShellExecuteEx with the "properties" verb. The struct
 * is laid out sequentially with Auto charset so its fields and strings match the native record the
 * shell reads.
 */
using System;
using System.Runtime.InteropServices;

namespace SeldaVio.MFR.Forms
{
    public class ShowFilePropertiesHelper
    {
        private const int SW_SHOW = 5;
        /// <summary>
        /// Tells the shell to run the verb through the item's context-menu handlers, which is how
        /// the "properties" verb is reached.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 12;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHELLEXECUTEINFO
        {
           public int cbSize;
           public uint fMask;
           public IntPtr hwnd;
           [MarshalAs(UnmanagedType.LPTStr)]
           public string lpVerb;
           [MarshalAs(UnmanagedType.LPTStr)]
           public string lpFile;
           [MarshalAs(UnmanagedType.LPTStr)]
           public string lpParameters;
           [MarshalAs(UnmanagedType.LPTStr)]
           public string lpDirectory;
           public int nShow;
           public IntPtr hInstApp;
           public IntPtr lpIDList;
           [MarshalAs(UnmanagedType.LPTStr)]
           public string lpClass;
           public IntPtr hkeyClass;
           public uint dwHotKey;
           public IntPtr hIcon;
           public IntPtr hProcess;
        }

        [DllImport("shell32.dll", CharSet=CharSet.Auto)]
        static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        public static void ShowFileProperties(string Filename)
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            // cbSize must hold the marshalled size of the struct, because the shell reads it to
            // decide which layout it was given.
            info.cbSize = Marshal.SizeOf(info);
            info.lpVerb = "properties";
            info.lpFile = Filename;
            info.nShow = SW_SHOW;
            info.fMask = SEE_MASK_INVOKEIDLIST;
            // The returned bool is not used, so the caller gets no signal whether the dialog
            // opened.
            ShellExecuteEx(ref info);
        }
    }
}
