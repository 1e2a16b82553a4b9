using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using SeldaVio.MFR.Props;

namespace SeldaVio.MFR.Items
{
	/// <summary>
	/// A struct which represents a changed property
	/// </summary>
	[Serializable]
	public struct LogProp
	{
		public Prop Prop;
		public object OldValue;
		public object NewValue;

		public string GetText(RenameItem ri)
		{
			return string.Format("Changed '{0}' from '{1}' to '{2}'", Prop.ToString(), 
				ri.GetPropStatus(Prop).GetDisplayText(OldValue), 
				ri.GetPropStatus(Prop).GetDisplayText(NewValue));
		}

		public void Undo(RenameItem ri)
		{
			ri.GetPropStatus(Prop).SetValue(OldValue);
		}
	}

	/// <summary>
	/// This class is an entry for a Log.
	/// It contains all properties that have been changed
	/// during an Apply operation.<br/>
	/// It also stores the full file path including the filename
	/// </summary>
	[Serializable]
	public class LogDataEntry
	{
		/// <summary>
		/// Used by XmlSerializer. Entries restored this way build their item lazily from
		/// FullFilePath.
		/// </summary>
		public LogDataEntry()
		{
		}

		public LogDataEntry(RenameItem ri)
		{
			// ApplyProperties creates entries after Reload, so this is the path after renaming.
			this.mFullFilePath = (string)ri.GetPropStatus("Basic", "FullPath").GetValue(true);
			this.mIsFolder = ri.IsFolder;
			ChangedProps = new ArrayList(3);
			mRI = ri;
		}

		string mFullFilePath;
		bool mIsFolder;

		/// <summary>
		/// Adds a prop that has been changed
		/// </summary>
		public void AddProp(Prop Prop, object OldValue, object NewValue)
		{
			LogProp lp;
			lp.Prop = Prop;
			lp.OldValue = OldValue;
			lp.NewValue = NewValue;
			ChangedProps.Add(lp);
		}

		[XmlArrayItem(typeof(LogProp))]
		public System.Collections.ArrayList ChangedProps;

		Error mError;
		/// <summary>
		/// If an error has occured on applying this entry,
		/// this field will hold the error
		/// </summary>
		public Error Error
		{
			get{ return mError; }
			set{ mError = value; }
		}

		[XmlIgnore]
		private RenameItem mRI;
		[XmlIgnore]
		public RenameItem RenameItem
		{
			get
			{
				// Rebuilt from the stored path on first access; this is how entries loaded from a
				// file get an item.
				if(mRI == null)
					mRI = new RenameItem(FullFilePath, IsFolder);
				return mRI;
			}
		}

		public bool IsFolder
		{
			get { return mIsFolder; }
			set { mIsFolder = value; }
		}

		public string FullFilePath
		{
			get { return mFullFilePath; }
			set 
			{ 
				mFullFilePath = value;
				// Dropping the cached item makes the next access build one for the new path.
				mRI = null;
			}
		}

		public void GetText(StringBuilder sb)
		{
			sb.Append("Item: " + FullFilePath);
			sb.Append(Log.BR);
			foreach(LogProp pr in ChangedProps)
			{
				sb.Append(pr.GetText(this.RenameItem));
				sb.Append(Log.BR);
			}
			if(this.Error != null)
			{
				sb.Append("Error: " + this.Error.Desc);
				sb.Append(Log.BR);
			}
			sb.Append(Log.BR);
		}


		public void Undo()
		{
			foreach(LogProp pr in ChangedProps)
			{
				try
				{
					pr.Undo(this.RenameItem);
				}
				catch(Exception ex)
				{
					this.RenameItem.ApplyError =
						new Error("Failed to undo property " + pr.Prop.ToString(), ex);
					// Stops at the first failing property, so the properties after it in the list
					// are not undone.
					return; // do not reset the propstatus if this happens
				}
			}
		}
	}
}
