/*
 * Static helpers used across the application: granting the Everyone group access to a folder,
 * sizing and centering forms, most-recent-first combo box history, fallbacks for values that may
 * be null or stored as strings, swapping list items, hit-testing a ListView at a screen point,
 * appending to a log file and joining a collection into a string. The private constructor and
 * static members mean the class is never instantiated. Log reads Context.Current, so it needs
 * Context.Init to have run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.AccessControl;

namespace SeldaVio.MFR
{
    /// <summary>
    /// File system tools
    /// </summary>
    public class Tools
    {
        private Tools() { } // disable instancing from outside

        //--------------------------------------------------------------------
        // Note: This Code only works for NT Based Systems (Win2000 & Later)
        //--------------------------------------------------------------------
        //==========================
        // SECURITY CODE START !
        //==========================
        public static void SetAccessToEveryone(string path)
        {
            // Returns without change on any platform other than NT. Otherwise it adds an allow
            // rule for the well-known World SID (Everyone) with read, write, append, delete,
            // execute, attribute and read-permission rights, inherited by subfolders and files;
            // the folder must already exist, as Context.Init creates it just before.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            //--------------------------------------------------
            // Reads the current ACL settings for the directory
            //--------------------------------------------------
            DirectorySecurity ds = Directory.GetAccessControl(path);

            //------------------------------------
            // Create a SID (security identifier)
            //------------------------------------
            SecurityIdentifier asid = new
             SecurityIdentifier(WellKnownSidType.WorldSid, null);

            //------------------------------------
            // Allow EVERYONE read/write access...
            //------------------------------------
            ds.AddAccessRule(new FileSystemAccessRule(asid,
                // file permissions
                FileSystemRights.ReadData
                | FileSystemRights.WriteData
                | FileSystemRights.AppendData
                | FileSystemRights.ReadExtendedAttributes
                | FileSystemRights.WriteExtendedAttributes
                | FileSystemRights.ExecuteFile
                | FileSystemRights.ReadAttributes
                | FileSystemRights.WriteAttributes
                | FileSystemRights.Delete
                | FileSystemRights.ReadPermissions
                | FileSystemRights.Synchronize

                // file inheritance
                , InheritanceFlags.ContainerInherit
                | InheritanceFlags.ObjectInherit

                , PropagationFlags.None
                , AccessControlType.Allow));

            //------------------------------------
            // Save the changes on the Directory
            //------------------------------------
            Directory.SetAccessControl(path, ds);
        }
        //=======================
        // SECURITY CODE END
        //=======================

        #region utilities

        public static void CenterForm(Form form, int width, int height)
        {
            form.Width = width;
            form.Height = height;
            // Centers on the primary screen's working area: with a 1920 by 1040 area and an 800 by
            // 600 form, Top is 220 and Left is 560.
            form.Top = (Screen.PrimaryScreen.WorkingArea.Height - height) / 2;
            form.Left = (Screen.PrimaryScreen.WorkingArea.Width - width) / 2;
        }

        public static void AddToComboHistory(ComboBox combo, string text, int max)
        {
            // Update history combo (name history) with new text (using max value)

                int i = combo.Items.IndexOf(text);
                // An existing entry is moved to the top instead of duplicated.
                if (i >= 0)
                {
                    combo.Items.RemoveAt(i);
                }
                combo.Items.Insert(0, text);
                // Trims from the end; with max 3, adding d to [a, b, c] gives [d, a, b], and max 0
                // removes even the new text.
                while (combo.Items.Count > max)
                {
                    combo.Items.RemoveAt(combo.Items.Count - 1);
                }
        }

        public static object IfNull(object obj, object defval)
        {
            if (obj != null)
            {
                return obj;
            }
            else
            {
                return defval;
            }
        }

        public static string IfNull(object obj, string defval)
        {
            if (obj != null)
            {
                // A non-null value that is not a string throws InvalidCastException.
                return (string)obj;
            }
            else
            {
                return defval;
            }
        }

        public static bool IfNull(object obj, bool defval)
        {
            if (obj == null)
            {
                return defval;
            }
            else if (obj is string)
            {
                bool val;
                try
                {
                    // bool.Parse accepts "true" or "false" in any case; other text gives the
                    // default, while a non-null value that is neither string nor bool throws
                    // InvalidCastException when unboxed.
                    val = bool.Parse((string)obj);
                }
                catch
                {
                    val = defval;
                }
                return val;
            }
            return (bool)obj;
            
        }

        public static int IfNull(object obj, int defval)
        {
            if (obj == null)
            {
                return defval;
            }
            else if (obj is string)
            {
                int val;
                try
                {
                    // "12" gives 12 and "x" gives the default; a boxed value of another numeric
                    // type, such as long, throws InvalidCastException when unboxed.
                    val = int.Parse((string)obj);
                }
                catch
                {
                    val = defval;
                }
                return val;
            }
            return (int)obj;
        }

        #endregion

        #region Icollection extension functions

        public static void SwapListItems(System.Collections.IList list, int Index1, int Index2)
        {
            if (Index1 < 0 || Index1 >= list.Count)
            {
                throw new ArgumentException("Invalid index: " + Index1.ToString(), "Index1");
            }
            if (Index2 < 0 || Index2 >= list.Count)
            {
                throw new ArgumentException("Invalid index: " + Index2.ToString(), "Index2");
            }
            if (Index1 == Index2)
            {
                return;
            }

            int i = Math.Min(Index1, Index2);
            int i2 = Math.Max(Index1, Index2);
            object o1 = list[i];
            object o2 = list[i2];
            // Removing the higher index first keeps the lower index pointing at its item; for [a,
            // b, c, d] swapping 1 and 3 goes [a, b, c], [a, c], [a, d, c], then [a, d, c, b].
            list.RemoveAt(i2);
            list.RemoveAt(i);
            list.Insert(i, o2);
            list.Insert(i2, o1);
        }

        static public ListViewItem GetItemUnderPoint(ListView LV, int x, int y)
        {

            Point p = new Point(x, y);
            // x and y are screen coordinates and are converted to client coordinates; GetItemAt
            // returns null when no item is there.
            Point p2 = LV.PointToClient(p);
            return LV.GetItemAt(p2.X, p2.Y);

        }

        #region Logging

        public static void Log(string pText, Exception p_ex, params object[] pArgs)
        {
            string path = Path.Combine(Context.Current.AppDataPath, "mfrlog.txt");
            // pText is a format string filled from pArgs, so any braces in it must be escaped; the
            // exception's ToString, with its stack trace, follows on new lines in mfrlog.txt under
            // AppDataPath, which AppendAllText creates when missing.
            pText = string.Format(pText, pArgs);
            if (p_ex != null)
            {
                pText += Environment.NewLine + p_ex.ToString();
            }
            File.AppendAllText(path, pText + Environment.NewLine);
        }

        #endregion

        public static string Join(System.Collections.ICollection c, string sep)
        {
            if (c.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            bool first = true;

            foreach (object obj in c)
            {
                if (!first)
                {
                    sb.Append(sep);
                }
                // Each element's ToString is appended, so a null element throws; {1, 2, 3} with ",
                // " gives "1, 2, 3".
                sb.Append(obj.ToString());
                first = false;
            }

            return sb.ToString();
        }

        #endregion
    }
}
