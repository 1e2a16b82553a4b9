using System;
using SeldaVio.MFR.Props;

namespace SeldaVio.MFR.Items
{
	/// <summary>
	/// The view of a rename item that filters work through.
	/// </summary>
	public interface IRenameItem
	{
		IPropStatus GetPropStatus(string pgid, string pid);

		bool IsFolder { get; }
	}
}
