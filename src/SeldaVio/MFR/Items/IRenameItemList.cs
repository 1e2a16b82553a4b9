using System;

namespace SeldaVio.MFR.Items
{
	/// <summary>
	/// The view of the rename item list that filters work through.
	/// </summary>
	public interface IRenameItemList
	{
		int Count { get; }

		IRenameItem GetItem(int index);
	}
}
