/*
 * Declares P/Invoke wrappers for three Windows functions: posting a window message, matching a
 * name against a wildcard spec (Adder uses this for include and exclude masks), and locking window
 * redraw.
 */
using System;
using System.Runtime.InteropServices;

namespace SeldaVio.MFR.WinApi
{
	/// <summary>
	/// Class that includes api wrappers
	/// </summary>
	public class Functions
	{
		[DllImport("user32.dll")]
		public extern static IntPtr PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

		[DllImport("Shlwapi.dll", CharSet=CharSet.Unicode)]
		public static extern bool PathMatchSpec(string pszFileParam, string pszSpec);

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public extern static int LockWindowUpdate(IntPtr hWnd);
	}
}
