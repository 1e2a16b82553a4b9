/*
 * Holds one item's full path as two strings: the initial path read from the item at Init, and the
 * preview path that the filters set. When the two differ, it moves the file or folder. Every
 * property key reads or writes the same path.
 */
using System;
using System.IO;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// One item's full path: the path it had when the group was made, and the new one.
    /// </summary>
    public class BasicPG : PropertyGroup
    {
        private string mInitialPath;
        private string mPath;

        protected override void onInit()
        {
            mInitialPath = RenameItem.FullPath;
            mPath = mInitialPath;
        }

        public override void OnPreviewStarted()
        {
            // Each preview starts again from the initial path, not from the last preview's result.
            mPath = mInitialPath;
        }

        public override object GetInitialValue(string PropertyKey)
        {
            return mInitialPath;
        }

        public override object GetValue(string PropertyKey)
        {
            return mPath;
        }

        public override void SetValue(string PropertyKey, object Value)
        {
            mPath = (string)Value;
        }

        /// <summary>
        /// Moves the file or folder to the new path.
        /// </summary>
        public override void Apply()
        {
            // Strings compare by value, so a path that ends up equal to the initial one does
            // nothing.
            if (!IsValueChanged("FullPath"))
            {
                return;
            }
            if (RenameItem.IsFolder)
            {
                Directory.Move(mInitialPath, mPath);
            }
            else
            {
                File.Move(mInitialPath, mPath);
            }
            // This runs only after the move returns, so a move that throws leaves the item's
            // recorded path unchanged.
            RenameItem.FullPath = mPath;
        }

        public override string GenerateBatchApplyCommand()
        {
            if (!IsValueChanged("FullPath"))
            {
                return null;
            }
            // Only the new name is passed, so C:\a\x.txt renamed to C:\a\X.txt gives REN
            // "C:\a\x.txt" "X.txt".
            return string.Format("REN \"{0}\" \"{1}\"", mInitialPath, Path.GetFileName(mPath));
        }
    }
}
