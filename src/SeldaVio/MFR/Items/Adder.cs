using System;
using System.IO;
using SeldaVio.MFR.WinApi;

namespace SeldaVio.MFR.Items
{
	/// <summary>
	/// A delegate used for the Adder.AdderProgress event.
	/// </summary>
	public delegate bool AdderProgressCallback(Adder Adder);

	/// <summary>
	/// A class that is used to add files and folders to
	/// a RenameItemList
	/// </summary>
	public class Adder
	{
		/// <summary>
		/// Progress callbacks fire at most once per 200 ms, however many items are visited.
		/// </summary>
		const double ProgressRefreshMili = 200;
		int mScannedCount;
        /// <summary>
        /// Guards mScannedCount and ril, because the counters are read from another thread while a
        /// worker adds.
        /// </summary>
        object mSyncObj = new object();

		/// <summary>
		/// Occures when the adder progress
		/// </summary>
		public event AdderProgressCallback AdderProgress;

		RenameItemList ril;
		string mDefMask;
		string[] mExcludeMasks;
		DateTime mLastProgressDate;
		bool mCanceled;

		/// <summary>
		/// Creates a new Adder instance
		/// </summary>
		/// <param name="DefMask">The main mask, use null for '*' (all files)</param>
		/// <param name="ExcludeMasks">The list of masks to exclude</param>
		public Adder(string DefMask, string[] ExcludeMasks)
		{
			ril = new RenameItemList();
			mDefMask = DefMask;
			mExcludeMasks = ExcludeMasks;
			mLastProgressDate = DateTime.Now;
		}

		/// <summary>
		/// Determines whether a path is a wild card
		/// </summary>
		private static bool IsWildCard(string path)
		{
			return (path.IndexOf('?') >= 0 || path.IndexOf('*') >= 0);
		}

		/// <summary>
		/// Determines whether a path (or just name) is a drive letter
		/// </summary>
		private static bool IsDriveLetter(string path)
		{
			// if only the controller letter was typed, no directory is obtainable
			return (Path.GetDirectoryName(path) == null);
		}

		/// <summary>
		/// Determine whether a file is hidden
		/// </summary>
		private static bool IsHidden(FileAttributes fa)
		{
			// System files count as hidden too, so IncHidden controls both.
			return (fa & (FileAttributes.Hidden | FileAttributes.System)) != 0;
		}

		/// <summary>
		/// Raises a progress callback
		/// </summary>
		private void RaiseProgressCallback()
		{
			if(AdderProgress == null) return;
			if(DateTime.Now > mLastProgressDate.AddMilliseconds(ProgressRefreshMili))
			{
				mLastProgressDate = DateTime.Now;
				// The callback's return value becomes the cancel flag; true stops further
				// recursion and later paths.
				mCanceled = AdderProgress.Invoke(this);
			}
		}

		#region IsFilenameMatchMasks
		/// <summary>
		/// A per-call mask overrides the default one, and when both are null every name passes.
		/// Exclude masks are checked afterwards, and any match rejects the name.
		/// </summary>
		private bool IsFilenameMatchMasks(string filename, string CustMask)
		{
			// main mask
			string mm = CustMask ?? mDefMask;
			if(mm != null)
			{
				if(!Functions.PathMatchSpec(filename, mm))
				{
					return false;
				}
			}

			// not matched in excludes
			if(mExcludeMasks == null)
				return true; // no excludes, so approve
			foreach(string mask in mExcludeMasks)
			{
				if(Functions.PathMatchSpec(filename, mask))
				{
					return false;
				}	
			}

			// file is not excluded
			return true; // approve
		}
		#endregion IsFilenameMatchMasks

		private void AddItem(string path, bool IsFolder, string mask)
		{
            // Every visited item counts as scanned, including those filtered out below.
            lock (mSyncObj) mScannedCount++;
			RaiseProgressCallback();

			if((IsFolder && !IncFolders) || (!IsFolder && !IncFiles))
				return;

			string filename = Path.GetFileName(path);
			string foldername = Path.GetDirectoryName(path);
			// Roots such as "C:\" have no parent folder, so they are never added as items.
			if(foldername == null)
				return; // probably an invalid path

			if(!IsFilenameMatchMasks(filename, mask))
				return; // not matched

			lock (mSyncObj)
            {
                ril.Add(foldername, filename, IsFolder);
            }
		}

		public RenameItemList RenameItemList
		{
			get { return ril; }
		}


        public bool IncFolders = true;
        public bool IncFiles = true;
        public bool IncHidden;       // whether to include hidden/system files
        public FolderAddStyle FolderAddStyle = FolderAddStyle.FullRecursion;

        public int ScannedCount
        {
            get { lock (mSyncObj) return mScannedCount; }
        }

        public int AddedCount
        {
            get { lock (mSyncObj) return ril.Count; }
        }

        public string LastAdded
        {
            get 
            { 
                lock (mSyncObj)
                {
                    if (ril.Count == 0) return string.Empty;
                    return ril[ril.Count - 1].FullPath; 
                }
            }
        }

		private void AddPathRec(string path, string mask, bool IsFolder, bool TopMost)
		{
			if(mCanceled) return;

			AddItem(path, IsFolder, mask);

			if(!IsFolder) return;
			if(FolderAddStyle == FolderAddStyle.FolderOnly) return;
			// OneLevelRecursion lists only the direct children of the top folder.
			if(FolderAddStyle == FolderAddStyle.OneLevelRecursion && !TopMost) return;

			try
			{
				DirectoryInfo dir = new DirectoryInfo(path);
				foreach(FileSystemInfo fsi in dir.GetFileSystemInfos())
				{
					// A skipped hidden folder is not descended into either.
					if(!IncHidden && IsHidden(fsi.Attributes)) continue;
					bool isFol = (fsi.Attributes & FileAttributes.Directory) != 0;
					AddPathRec(fsi.FullName, mask, isFol, false);
				}
			}
			catch(Exception ex)
			{
				// Each level wraps the failure again, so the outermost message names the top
				// folder and the innermost one names the folder that failed.
				throw new Exception(string.Format("Failed to add folder '{0}'. Some or all of the files were not added.", path), ex);
			}
		}

		/// <summary>
		/// This function assumes a path without wildcards
		/// </summary>
		private void AddPath(string path, string mask)
		{
			if(Directory.Exists(path))
			{
				// The top folder itself goes through AddItem, so it is added when IncFolders is
				// set.
				AddPathRec(path, mask, true, true);
			}
			else if(mask != null)
			{
				// With a wildcard, the part before the mask must be an existing folder. A mask is
				// never applied to a single file path.
				throw new Exception(string.Format("folder '{0}' does not exist.", path));
			}
			else if(File.Exists(path))
			{
				AddItem(path, false, null);
			}
			else if(IsDriveLetter(path))
			{
				return; // return succsess on C:
			}
			else
			{
				throw new Exception(string.Format("file or folder '{0}' does not exist.", path));
			}
		}

		public void AddPath(string path)
		{
			if(mCanceled) return;
			// "C:\Docs\*.txt" splits into folder "C:\Docs" and mask "*.txt". Wildcards are
			// honoured only in the last segment.
			if(IsWildCard(path))
			{
				string folder = Path.GetDirectoryName(path);
				string mask = Path.GetFileName(path);
				AddPath(folder, mask);
			}
			else
			{
				AddPath(path, null);
			}
		}
	}
}
