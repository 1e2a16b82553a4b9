using System;
using System.Collections;
using System.Threading;
using System.IO;

namespace SeldaVio.MFR.Items
{
	using SeldaVio.MFR.Filters;
	using SeldaVio.MFR.Props;
	using SeldaVio.MFR.Sort;

	public delegate bool ApplyProgressHandler(object Sender, int Index, RenameItem ri, Log log);
	internal delegate int CompareMethod(RenameItem ri1, RenameItem ri2);

	public enum FolderAddStyle
	{
		FolderOnly = 0,
		OneLevelRecursion = 1,
		FullRecursion = 2,
	}

	/// <summary>
	/// Keeps the rename items in user order; a preview or apply walks them on a separate thread
	/// started by StartCalcPreview.
	/// </summary>
	public class RenameItemList : CollectionBase, IRenameItemList
	{
		private Applier mApplier;
		private Thread mApplierThread;
		private bool IsPreview = false;

		#region Add/ Remove methods

		public void Add(string Path, string Filename, bool IsFolder)
		{
			RenameItem ri = new RenameItem(Path, Filename, IsFolder);
			this.List.Add(ri);
		}

		public void Add(RenameItem ri)
		{
			this.List.Add(ri);
		}

		public void Remove(RenameItem ri)
		{
			this.List.Remove(ri);
		}

		public void AddRange(RenameItem[] ria)
		{
			this.InnerList.AddRange (ria);
		}

		public void Insert(int index, RenameItem ri)
		{
			this.List.Insert(index, ri);
		}

		public void InsertRange(int index, RenameItem[] ria)
		{
			this.InnerList.InsertRange (index, ria);
		}

		/// <summary>
		/// Inserts the items of ril at InsertPos in their order, skipping any whose FullPath is
		/// already here or earlier in ril. The path match is case-sensitive, unlike FindByFullPath.
		/// </summary>
		public void InsertListAt(RenameItemList ril, int InsertPos)
		{
			Hashtable hash = new Hashtable (this.Count + ril.Count);
			// build a hash "set" of self's items:
			foreach (RenameItem ri in this.List)
			{
				hash.Add (ri.FullPath, null);
			}
			// add items from ril that are not already in self:
			foreach (RenameItem ri in ril)
			{
				string newpath = ri.FullPath;
				if (!hash.ContainsKey (newpath))
				{
					hash.Add (newpath, null);
					// InsertPos advances only for inserted items, so skipped duplicates leave no
					// gaps.
					this.List.Insert (InsertPos++, ri);
				}
			}
		}

		public RenameItem this[int index]
		{
			get { return (RenameItem)this.List[index]; }
			set { this.List[index] = value; }
		}

		/// <summary>
		/// Gets IRenameItem object.
		/// </summary>
		/// <param name="index">Index of the IRenameItem</param>
		/// <returns>The IRenameItem in the specified index</returns>
		public IRenameItem GetItem(int index)
		{
			return this[index];
		}

		public void Sort(SortFieldInfoList sfil)
		{
			RenameItemComparer ric = new RenameItemComparer (sfil);
			this.InnerList.Sort (ric);

		}

		/// <summary>
		/// Determines whether the specified object exists within the list or not.
		/// </summary>
		/// <param name="Value">The object to search</param>
		/// <returns>Index of the object if it exists or -1 if it isn't.</returns>
		public int IndexOf(object Value)
		{
			return this.List.IndexOf (Value);
		}

		#endregion

		/// <summary>
		/// Finds the the specified RenameItem within the list
		/// </summary>
		/// <param name="FullPath">The destination full path</param>
		/// <returns>If the RenameItem exists within the list, returns the RenameItem.
		/// Returns null otherwise.</returns>
		public RenameItem FindByFullPath(string FullPath)
		{
			// Comparison is case-insensitive: "C:\A.TXT" finds "c:\a.txt". A null FullPath
			// argument throws here.
			FullPath = FullPath.ToUpper();
			foreach(RenameItem ri in this.List)
			{
				if(ri.FullPath.ToUpper() == FullPath)
				{
					return ri;
				}
			}
			return null; // Not Found
		}

		#region Filters

		private void ApplierThreadStart()
		{
			mApplier.Apply(this, Context.Current.AppliedFilters, IsPreview);
		}

		/// <summary>
		/// starts re-calcing preview. This method is async, so it returns immediately.
		/// </summary>
		public void StartCalcPreview(bool IsPreview)
		{
			// Fields are set before Start so the new thread sees the right IsPreview flag and
			// AbortPreview and CurrentCalced reach the new applier at once.
			this.IsPreview = IsPreview;
			this.mApplier = new Applier();
			this.mApplierThread = new Thread(new ThreadStart(ApplierThreadStart));
			mApplierThread.Priority = ThreadPriority.Highest;
			mApplierThread.Start();
		}

		/// <summary>
		/// waits for the preview thread
		/// </summary>
		/// <param name="ms">maximum wait in milli-seconds</param>
		public void WaitForCalc(int ms)
		{
			// Throws if StartCalcPreview was never called, since the thread field is still null.
			mApplierThread.Join(ms);
		}

		/// <summary>
		/// Gets a value indicating of the RenameItemList is in the middle of a preview calculation
		/// or not.
		/// </summary>
		public bool CalcingPreview
		{
			// True until the applier thread ends, also while it waits on a lock.
			get { return mApplierThread.IsAlive; }
		}

		/// <summary>
		/// Gets the current calculated RenameItem's index. Even if the Applier got done
		/// re-calculating all items, this property never gets reset until StartCalcPreview
		/// is called again.
		/// </summary>
		public int CurrentCalced
		{
			get {	return mApplier.CurrentItemIndex; }
		}

		/// <summary>
		/// Aborts a current macro-apply operation (deferred to the Applier class)
		/// </summary>
		public void AbortPreview()
		{
			// Only sets a flag; the applier stops at the next item, and the item in progress still
			// finishes.
			mApplier.Abort ();
		}

		#endregion
		#region Utilites

		public int GetChangedCount()
		{
			int changed = 0;
			foreach(RenameItem ri in this.List)
			{
				if (ri.IsChanged())
				{
					++changed;
				}
			}
			return changed;
		}

		public void ReloadItems()
		{
			foreach(RenameItem ri in this.List)
			{
				ri.Reload(false);
			}
		}

		#endregion

		#region Generate methods

		public event ApplyProgressHandler ApplyProgress;
		public event ApplyProgressHandler ApplyConfirm;
		public event EventHandler ApplyDone;

		public Log UndoLog;

		public void Apply()
		{
			// A new log for every run, so undo data covers only this Apply call.
			UndoLog	= new Log();
			int idx = 0;
			foreach(RenameItem ri in this.List)
			{
				// if no eventhandler OR event handler returned true
				// MUST NOT call invoke if no handler is set.
				if (ApplyConfirm == null || ApplyConfirm(this, idx, ri, UndoLog))
				{
					ri.ApplyProperties(UndoLog);
					if (ApplyProgress != null)
					{
						// if event handler return true then...
						if (ApplyProgress(this, idx, ri, UndoLog))
						{
							// ...cancel!...
							break; 
						}
					}
				}
				idx++;
			}

			if (ApplyDone != null)
			{
				ApplyDone(this, EventArgs.Empty);
			}
		}

		public bool ChangeItemPath(string OldPath, string NewPath)
		{
			foreach(RenameItem ri in this.List)
			{
				if (ri.FullPath == OldPath)
				{
					ri.FullPath = NewPath;
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Batch Renaming

		public void GenerateBatchRenamingFile(string TargetFilePath)
		{
			// Header lines are written before the try, so a failure there leaves the writer
			// unclosed.
			TextWriter tw = new StreamWriter(TargetFilePath, false, System.Text.Encoding.Default);
			tw.WriteLine("REM **********************************************************");
			tw.WriteLine("REM *");
			tw.WriteLine("REM This file was created by " + Context.Current.AppNameVer);
			tw.WriteLine("REM " + Context.Current.AppUrl);
			tw.WriteLine("REM *");
			tw.WriteLine("REM **********************************************************");
			tw.WriteLine(string.Empty);
			try
			{
				foreach(RenameItem ri in this.List)
				{
					ri.GenerateBatchApplyCommand(tw);
				}
			}
			finally
			{
				tw.Close();
			}

		}

		public void GenerateNameList(string TargetFilePath, Prop p, bool Preview)
		{
			TextWriter tw = new StreamWriter(TargetFilePath, false, System.Text.Encoding.UTF8);
			try
			{
				foreach(RenameItem ri in this.List)
				{
					tw.WriteLine(ri.GetPropStatus(p).GetDisplayText(Preview));
				}
			}
			finally
			{
				tw.Close();
			}

		}
		#endregion

		#region Error

		public int GetErrorCount(bool Preview)
		{
			int count = 0;
			// this one don't check if item is changed (has preview != orig) because this is error...
			foreach(RenameItem ri in this.List)
			{
				// && binds tighter than ||, so Preview selects which error field is counted.
				if (Preview && ri.PreviewError != null
					|| !Preview && ri.ApplyError != null)
				{
					count++;
				}
			}
			return count;
		}

		public void ClearApplyErrors()
		{
			foreach(RenameItem ri in this.List)
			{
				ri.ApplyError = null;
			}
		}

		public void FilterRenameErrors()
		{
			// Walks backward so RemoveAt does not shift items still to be checked; only items with
			// an apply error are kept.
			for(int i=this.List.Count - 1; i>=0; --i)
			{
				if (this[i].ApplyError == null)
				{
					RemoveAt(i);
				}
			}
		}
		#endregion
	}
}
