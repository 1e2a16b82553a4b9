using System;
using System.IO;
using System.Collections;
using SeldaVio.MFR.Props;
using SeldaVio.MFR.Apply;

namespace SeldaVio.MFR.Items
{
	public class RenameItem : IRenameItem 
	{
		#region Ctor, Basic Properties
		/// <summary>
		/// Shared by all items in the process and starts at zero on each run.
		/// </summary>
		static int CurFileCounter;
		/// <summary>
		/// A unique, sequential counter given to the file.
		/// </summary>
		public readonly int Counter;

		private readonly bool mIsFolder;

		public RenameItem(string Path/* without filename */, string Filename, bool IsFolder)
		{
			Counter = CurFileCounter++;

			mIsFolder = IsFolder;
			Init();

			// A null Path leaves FullPath null and Filename unused.
			if(Path == null)
				return;
			mFullPath = System.IO.Path.Combine(Path, Filename);
		}

		/// <summary>
		/// Takes the full path as given; log entries use it to rebuild logged items.
		/// </summary>
		internal RenameItem(string FullPath, bool IsFolder)
		{
			Counter = CurFileCounter++;
			mFullPath = FullPath;
			mIsFolder = IsFolder;
			Init();
		}
		#endregion

		#region Error / Preview Error
		private Error mPreviewError;

		// preview error and apply error are binary compatible
		public Error PreviewError
		{
			get { return mPreviewError; }
			set { mPreviewError = value; }
		}

		private Error mApplyError;
		public Error ApplyError
		{
			get { return mApplyError; }
			set { mApplyError = value; }
		}
		#endregion

		#region Basic Properties

		/// <summary>
		/// Full filename including extension, null if IsFolder
		/// </summary>
		public string FullName
		{
			// For folders this is also the last segment of FullPath.
			get { return System.IO.Path.GetFileName(this.FullPath); }
		}

		/// <summary>
		/// Folder of this file or folder
		/// </summary>
		public string Folder
		{
			get { return System.IO.Path.GetDirectoryName(this.FullPath); }
		}

		public bool IsFolder
		{
			get { return mIsFolder; }
		}

		string mFullPath;
		public string FullPath
		{
			get { return mFullPath; }
			set{ mFullPath = value; }
		}
		#endregion

		#region File Info
		/// <summary>
		/// Returns the System.IO.FileInfo element of this 
		/// file. Do not use for folders. Refresh before using.
		/// </summary>
		public System.IO.FileInfo FileInfo
		{
			get 
			{ 
				if(IsFolder) throw new Exception("RenameItem is not a file");
				return (System.IO.FileInfo)FileSystemInfo; 
			}
		}

		/// <summary>
		/// Returns the System.IO.DirectoryInfo element of this 
		/// folder. Do not use for files. Refresh before using.
		/// </summary>
		public System.IO.DirectoryInfo DirectoryInfo
		{
			get 
			{ 
				if(!IsFolder) throw new Exception("RenameItem is not a directory.");
				return (System.IO.DirectoryInfo)FileSystemInfo; 
			}
		}

		/// <summary>
		/// Reread file system info at the next attempt to access it
		/// </summary>
		public void ReReadFileSystemInfo()
		{
			mFSI = null;
		}

		FileSystemInfo mFSI;
		/// <summary>
		/// Returns the FileSystemInfo element of this file or folder.
		/// Refresh before using.
		/// </summary>
		public System.IO.FileSystemInfo FileSystemInfo
		{
			get 
			{
				// Built once from the path current at first access and kept until
				// ReReadFileSystemInfo. The info object holds its state until Refresh is called on
				// it.
				if(mFSI == null)
				{
					if(!IsFolder)
					{
						mFSI = new FileInfo(mFullPath);
					}
					else
					{
						mFSI = new DirectoryInfo(mFullPath);
					}
				}
				return mFSI; 
			}
		}

		/// <summary>
		/// Returns whether this iten exists
		/// </summary>
		public bool Exists
		{
			get
			{
				if(this.IsFolder)
				{
                    return Directory.Exists(FullPath);
				}
				else
				{
                    return System.IO.File.Exists(FullPath);
				}
			}
		}
		#endregion
	
		#region PropGroups
		/// <summary>
		/// Returns the property status of the specified property
		/// in which the specified property group
		/// </summary>
		public IPropStatus GetPropStatus(string pgid, string pid)
		{
			return GetPropertyStatus(pgid, pid);
		}

		private Hashtable mPropGroups;

		private PropertyGroup GetPropertyGroup(string GroupID)
		{
			return GetPropertyGroup(PropList.Instance[GroupID]);
		}

		private PropertyGroup GetPropertyGroup(PropGroupInfo pgi)
		{
			// An unknown group id maps to the shared ErrorPG, which is not stored in the table.
			if(pgi == null) return ErrorPG;
			PropertyGroup pg = (PropertyGroup)mPropGroups[pgi];
			if(pg == null)
				pg = CreateNewPropertyGroup(pgi);
			// A group whose creation failed is stored as ErrorPG, so creation is not retried until
			// Reload clears the table.
			mPropGroups[pgi] = pg;
			return pg;
		}

		private static readonly ErrorPG ErrorPG = new ErrorPG();

		private PropertyGroup CreateNewPropertyGroup(PropGroupInfo pgi)
		{
			try
			{
				PropertyGroup pg = pgi.CreatePropertyGroup();
				pg.Init(this);
				return pg;
			}
			catch(Exception)
			{
				// Any failure while creating or initialising a group yields ErrorPG instead of
				// throwing.
				return ErrorPG;
			}
		}

		/// <summary>
		/// Reverse lookup by reference, a linear scan. Returns null for a group not held in the
		/// table.
		/// </summary>
		private PropGroupInfo GetPropertyGroupInfo(PropertyGroup pg)
		{
			foreach(PropGroupInfo pgi in mPropGroups.Keys)
			{
				if(mPropGroups[pgi] == pg)
					return pgi;
			}
			return null;
		}

		private void Init()
		{
			mPropGroups = new Hashtable(3);
			mPropStatuses = new Hashtable(5);
		}

		/// <summary>
		/// Gets a value indicating whether any of the props is changed
		/// </summary>
		public bool IsChanged()
		{
			// Iterates a copy, so statuses added to the table during the check don't break the
			// enumeration.
			foreach(PropStatus ps in ((Hashtable)mPropStatuses.Clone()).Values)
			{
				if(ps.IsChanged)
					return true;
			}
			return false;
		}
		#endregion properties

		#region PropStatuses
		Hashtable mPropStatuses;

		/// <summary>
		/// Returns the property status for a specific given property
		/// </summary>
		public PropStatus GetPropertyStatus(string pgid, string pid)
		{
			// The first request creates and caches the status, so later calls return the same
			// instance.
			string uid = Prop.GetUID(pgid, pid);
			if(!mPropStatuses.Contains(uid))
			{
				PropStatus ps = new PropStatus(this.GetPropertyGroup(pgid), pgid, pid);
				mPropStatuses[uid] = ps;
				return ps;
			}
			else
			{
				return (PropStatus)mPropStatuses[uid];
			}
		}

		/// <summary>
		/// Gets the property status for a given prop.
		/// Useful when dealing with missing props on
		/// the current item (e.g. Mp3 prop on text items).
		/// Can return PropStatusError.
		/// </summary>
		public PropStatus GetPropStatus(Prop p)
		{
			return this.GetPropertyStatus(p.PropGroupId, p.PropId);
		}
		#endregion

		#region Path & File Methods
		/// <summary>
		/// Returns the full file name (with long name) if exist.
		/// Otherwise, returns the original path. Works on
		/// both folders and files
		/// </summary>
		public static string GetFullFileName(string path)
		{
			string parent = Path.GetDirectoryName(path);
			if(parent == null) return path; // '\\' 'c:' 'c:\'
			if(!Directory.Exists(parent)) return path;

			DirectoryInfo di = new DirectoryInfo(parent);
			string name = Path.GetFileName(path);

			if(name == ".")
				name = string.Empty; // directory-only operation
			else
			{
				// The name is used as a search pattern, so the first match supplies the on-disk
				// spelling. Recursing on the parent corrects each level up to the root.
				FileSystemInfo[] fsis = di.GetFileSystemInfos(name);
				if(fsis.Length == 0) return path;
				name = fsis[0].Name;
			}

			string fullname = Path.Combine(GetFullFileName(parent), name);
			return fullname;
		}
		#endregion

		#region Reload & Apply
		/// <summary>
		/// Reloads this file.
		/// </summary>
		/// <param name="PreserveErrors">Whether to preserve the error reported by PreviewError(), if exists</param>
		/// <remarks>Use when filename length changes and retaking a property is needed</remarks>
		public void Reload(bool PreserveErrors)
		{
			// if shorten
			this.mFullPath = GetFullFileName(this.mFullPath);

			// we must recreate groups, since timestamp of files change and all..
			this.mPropGroups.Clear();
			// Statuses hold references to their groups, so both tables must be cleared together.
			this.mPropStatuses.Clear();

			// Only the apply error is reset; the preview error always survives a reload.
			if(!PreserveErrors)
			{
				mApplyError = null;
			}
		}

		/// <summary>
		/// Applies the properties of this file, logging the changes
		/// </summary>
		/// <param name="Log">Log to log to</param>
		public void ApplyProperties(Log Log)
		{
			LogDataEntry lde = null;

			if(this.PreviewError != null)
				return; // this item could not be applied, therefore no new log entry was produced

			// A missing item still gets a log entry, carrying the error and no properties.
			if(!this.Exists)
			{
				this.ApplyError = new Error("File not found", this.FullPath, null);
				lde = new LogDataEntry(this);
				lde.Error = this.ApplyError;
				Log.AddEntry(lde);
				return;
			}

			// take the current values of the file before we apply
			// this data is for logging
			Hashtable vals = new Hashtable();
			foreach(PropStatus ps in this.mPropStatuses.Values)
			{
				// only take set properties and loggable, serializable
				if(ps.IsSet && ps.Prop.PropInfo.LogEnabled)
				{
					// The exception is returned rather than thrown. Such values and
					// non-serializable ones are left out, because the log is written with
					// XmlSerializer; null is kept.
					object value = ps.GetValueOrException(false, true);
					if(value is Exception || value != null && !value.GetType().IsSerializable)
						continue;

					vals[ps.Prop] = value;
				}
			}

			// apply each prop group
			foreach(PropertyGroup pg in this.mPropGroups.Values)
			{
				try
				{
					// The first failing group stops the rest, and groups already applied stay
					// applied. Hashtable order makes the group order unspecified.
					pg.Apply();
				}
				catch(Exception ex)
				{
					string message = string.Format("Failed to apply {0} fields on the file '{1}': {2}", this.GetPropertyGroupInfo(pg).Name, this.FullPath, ex.Message);
					this.ApplyError = new Error(message, ex);
					break;
				}
			}
	
			// Reload the file, we must do it to reload FullFileName
			// BEFORE we create a new LogDataEntry..
			this.Reload(true);

			lde = new LogDataEntry(this);
			lde.Error = this.ApplyError;
			
			// check because maybe the item can be applied
			// but the new value produces an error
			foreach(Prop pr in vals.Keys)
			{
				object oldval = vals[pr];
				try
				{
					// Read after Reload from freshly created groups, so this reflects the item on
					// disk.
					object newVal = GetPropStatus(pr).GetValue(false);

					if(newVal != null && !newVal.GetType().IsSerializable)
						continue;
			
					// Only changed values are logged. A property whose new value can't be read is
					// left out silently.
					if(this.GetPropertyGroup(pr.PropGroupId).IsValueChanged(pr.PropId, oldval, newVal))
					{
						lde.AddProp(pr, oldval, newVal);
					}
				}
				catch{}
			}
			Log.AddEntry(lde);
		}

		/// <summary>
		/// Generates a command applying the actions on this item
		/// </summary>
		/// <param name="tw">The textwriter where to store the commands</param>
		public void GenerateBatchApplyCommand(TextWriter tw)
		{
			foreach(PropertyGroup pg in this.mPropGroups.Values)
			{
				string s = pg.GenerateBatchApplyCommand();
				
				// A group with nothing to write returns null and adds no line.
				if(s != null)
				{
					tw.WriteLine(s);
				}
			}
		}
		#endregion

		#region Preview Start-End
		/// <summary>
		/// Requests PreviewStart from this class
		/// </summary>
		public void PreviewStart()
		{
			// PreviewEnd skips its group checks while a preview error is set.
			this.mPreviewError = null;

			// first, inform all prop datas
			foreach(PropertyGroup pg in this.mPropGroups.Values)
			{
				pg.OnPreviewStarted();
			}

			// then, inform the prop status for initial
			PropStatus[] vals = new PropStatus[this.mPropStatuses.Values.Count];
			this.mPropStatuses.Values.CopyTo(vals, 0);
			foreach(PropStatus ps in vals)
			{
				ps.PreviewStart();
			}
		}

		/// <summary>
		/// Requests PreviewEnd from this class
		/// </summary>
		/// <returns>The error, if one occured</returns>
		public FilterError PreviewEnd()
		{
			// give props a chance to reset internal values
			foreach(PropStatus ps in this.mPropStatuses.Values)
			{
				ps.PreviewEnd();
			}

			// An existing preview error is reported through PreviewError, so this returns None.
			if(this.PreviewError != null) return FilterError.None;

			foreach(PropertyGroup pg in this.mPropGroups.Values)
			{
				FilterError fe = FilterError.None;
				try
				{
					fe = pg.OnPreviewEnd();
				}
				catch(Exception ex)
				{
					fe = new FilterError(ex.Message, ex);
				}

				// The first group error is returned, prefixed with the group name, and later
				// groups are not checked.
				if(fe.IsError)
				{
					fe.Message = "Error in final preview values of the '" + this.GetPropertyGroupInfo(pg).Name + "' group: " +
						'\n' + fe.Message;
					return fe;
				}
			}
			return FilterError.None;
		}
		#endregion
	}
}
