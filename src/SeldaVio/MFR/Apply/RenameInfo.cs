using System;
using SeldaVio.MFR.Items;

namespace SeldaVio.MFR.Apply
{
	/// <summary>
	/// The list a preview or apply runs over, and whether it is a preview.
	/// </summary>
	public class RenameInfo
	{
		private readonly IRenameItemList mRenameItemList;
		private readonly bool mIsPreview;

		public RenameInfo(IRenameItemList RenameItemList, bool IsPreview)
		{
			mRenameItemList = RenameItemList;
			mIsPreview = IsPreview;
		}

		public IRenameItemList RenameItemList
		{
			get { return mRenameItemList; }
		}

		public bool IsPreview
		{
			get { return mIsPreview; }
		}
	}
}
