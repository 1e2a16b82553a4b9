using System;
using SeldaVio.MFR.Items;

namespace SeldaVio.MFR.Apply
{
	/// <summary>
	/// The state of the running preview or apply, shared by the Applier and the filters. There is
	/// one instance for the process: Context.Init sets its RenameInfo, and the Applier's thread
	/// sets the item being run.
	/// </summary>
	public class ApplyContext
	{
		private static readonly ApplyContext mCurrent = new ApplyContext();

		private ApplyContext() { }

		public static ApplyContext Current
		{
			get { return mCurrent; }
		}

		private RenameInfo mRenameInfo;
		public RenameInfo RenameInfo
		{
			get { return mRenameInfo; }
			set { mRenameInfo = value; }
		}

		private IRenameItem mRenameItem;
		/// <summary>
		/// The item the filters work on now; null between items.
		/// </summary>
		public IRenameItem RenameItem
		{
			get { return mRenameItem; }
			set { mRenameItem = value; }
		}
	}
}
