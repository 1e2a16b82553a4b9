using System;
using System.IO;
using SeldaVio.MFR.Apply;
using SeldaVio.MFR.Items;
using SeldaVio.MFR.Props;

namespace SeldaVio.MFR.Filters
{
	/// <summary>
	/// The part of the current item's preview path that a filter changes: the name without the
	/// folder and the extension (a folder's whole name).
	/// </summary>
	public class ApplyTarget
	{
		private static IPropStatus GetFullPathStatus()
		{
			return ApplyContext.Current.RenameItem.GetPropStatus("Basic", "FullPath");
		}

		public void GetValue(out string Value, out string Dir, out string Ext)
		{
			string path = (string)GetFullPathStatus().GetValue(true);
			Dir = Path.GetDirectoryName(path);
			if (ApplyContext.Current.RenameItem.IsFolder)
			{
				Value = Path.GetFileName(path);
				Ext = string.Empty;
			}
			else
			{
				Value = Path.GetFileNameWithoutExtension(path);
				Ext = Path.GetExtension(path);
			}
		}

		public void SetValue(string Value, string Dir, string Ext)
		{
			GetFullPathStatus().SetValue(Path.Combine(Dir, Value + Ext));
		}
	}
}
