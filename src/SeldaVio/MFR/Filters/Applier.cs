/*
 * Runs the filter pipeline over every rename item in stages: each item's preview is started,
 * enabled filters get a group start, each item passes through the enabled filters in list order,
 * and then the enabled filters get a group end. Each filter's ApplyStage records how far it got (1
 * after group start, 2 after per-item start), and the after-steps call only the filters at the
 * matching stage. Failures become Error objects on the current item, or on all items when no item
 * is current. CurrentItemIndex is locked so other threads can poll it, and Abort makes the
 * remaining items skip.
 */
using System;

namespace SeldaVio.MFR.Filters
{
	using SeldaVio.MFR.Items;
	using SeldaVio.MFR.Apply;

	public class Applier
	{
		public Applier() {}

		private RenameItemList		mRenameItemList;
		private FilterList			mFilterList;
		private object mLockObj = new object();
		private bool mAborted = false;
		private int mCurrentItemIndex;

		/// <summary>
		/// Set only by group-start failures; once set, no item in this run is filtered.
		/// </summary>
		public bool ErrorOccurred = false;

		public void Apply(RenameItemList ril, FilterList fil, bool IsPreview)
		{
			// Each run starts free of the errors of the last one.
			this.ErrorOccurred = false;
			if (ril.Count == 0)
				return;

			this.mRenameItemList = ril;
			this.mFilterList = fil;

			// Filters reach the run and the current item through ApplyContext; the item is cleared
			// after each use, so errors raised outside an item go to all items.
			RenameInfo rinfo = new RenameInfo (mRenameItemList, IsPreview);
			ApplyContext.Current.RenameInfo = rinfo;

			#region Stage 0 - Initialize Preview ("Paste")

			foreach(Filter f in this.mFilterList)
			{
				// Every filter, including disabled ones, starts at stage 0, so the later stage
				// checks begin clean.
				f.ApplyStage = 0;
			}

			foreach(RenameItem ri in this.mRenameItemList)
			{
				ApplyContext.Current.RenameItem = ri;
				try
				{
					ri.PreviewStart();
				}
				catch (ForcedValueException fx)
				{
					AddError("Failed to force initial value", null, fx.InnerException);
				}
				ApplyContext.Current.RenameItem = null;
			}

			#endregion
			#region Stage 1 - Before Group

			BeforeGroupApply();

			#endregion
			#region Stage 2 - Rename

			foreach(RenameItem ri in this.mRenameItemList)
			{
				ApplyOneRenameItem(ri);
			}

			#endregion

			ApplyContext.Current.RenameItem = null;

			#region Stage 3 - After Group

			AfterGroupApply();

			#endregion

			// Cleared when the run ends, so an Abort made before the run started still stops it.
			this.mAborted = false;
		}

		/// <summary>
		/// A filter whose group start fails stays at stage 0, so AfterGroupApply skips it.
		/// </summary>
		private void BeforeGroupApply()
		{
			foreach(Filter f in this.mFilterList)
			{
				try
				{
					if (!f.Enabled)
						continue;
					f.BeforeGroupApply();
					f.ApplyStage = 1;
				}
				catch (System.Exception x)
				{
					this.ErrorOccurred = true;
					AddError("Failed to initialize", f, x);
				}
			}
		}

		private void ApplyOneRenameItem(RenameItem ri)
		{
			// The index is published before the abort check, so after Abort, CurrentItemIndex
			// still advances through the skipped items.
			SetCurrentItemIndex (mRenameItemList.IndexOf (ri));
			if (mAborted)
				return;

			ApplyContext.Current.RenameItem = ri;

			// 2.2
			if (!this.ErrorOccurred && ri.PreviewError == null)
			{
				// BeforeApply and FilterApply record their failure before rethrowing, so
				// swallowing it here only ends filtering for this item; AfterApply still closes
				// the filters that reached stage 2.
				try
				{
					BeforeApply();
					FilterApply();
				}
				catch
				{
					// do nothing, just eat it...
				}
				AfterApply();
			}

			// stage 2.3
			try
			{
				// PreviewEnd runs even for skipped or failed items, and a FilterError it reports
				// becomes an item error.
				FilterError ferr = ri.PreviewEnd ();
				if (ferr.IsError)
				{
					AddError("Preview-end operation failed", null, new Exception (ferr.Message));
				}
			}
			catch (ForcedValueException fx)
			{
				AddError("Failed to force preview value", null, fx.InnerException);
			}
			catch (Exception x)
			{
				AddError("Preview-end operation failed", null, x);
			}
		}

		public int CurrentItemIndex
		{
			get
			{
				lock (this.mLockObj)
				{
					return this.mCurrentItemIndex;
				}
			}
		}

		private void SetCurrentItemIndex(int Value)
		{
			lock(this.mLockObj)
			{
				this.mCurrentItemIndex = Value;
			}
		}

		private RenameItem CurrentRenameItem
		{
			get { return (RenameItem)ApplyContext.Current.RenameItem; }
		}

		/// <summary>
		/// The first failure is recorded and rethrown, so later filters stay at stage 1 and
		/// FilterApply does not run for this item.
		/// </summary>
		private void BeforeApply()
		{
			foreach(Filter f in this.mFilterList)
			{
				try
				{
					if (!f.Enabled)
						continue;

					f.BeforeApply();
					f.ApplyStage = 2;
				}
				catch (Exception x)
				{
					AddError("Failed to pre-apply", f, x);
					throw;
				}
			}
		}

		/// <summary>
		/// Each filter works on the value the previous one left; a failure skips the remaining
		/// filters for this item.
		/// </summary>
		private void FilterApply()
		{
			foreach(Filter f in this.mFilterList)
			{
				try
				{
					if (!f.Enabled)
						continue;

					Apply_FilterIteration(f);
				}
				catch (Exception x)
				{
					AddError("Failed to apply", f, x);
					throw;
				}
			}
		}

		/// <summary>
		/// A normal filter gets the target's value split into val, dir and ext and rewrites only
		/// val, which is then written back with the same dir and ext. A null val before or after
		/// Apply leaves the target unchanged. A custom filter reads and writes the item itself.
		/// </summary>
		private void Apply_FilterIteration(Filter f)
		{
			if (!f.IsCustomApply)
			{
				// normal apply
				string val, dir, ext;
				f.ApplyTarget.GetValue(out val, out dir, out ext);

				if (val == null)
					return;

				f.Apply(ref val);

				if (val == null)
					return;

				f.ApplyTarget.SetValue(val, dir, ext);
			}
			else
			{
				// custom apply - let the filter do everything by itself
				f.Apply();
			}

		}

		private void AfterApply()
		{
			foreach(Filter f in this.mFilterList)
			{
				try
				{
					if (!f.Enabled)
						continue;

					// Only filters that reached stage 2 for this item get AfterApply, and all
					// enabled filters return to stage 1 for the next item.
					if (f.ApplyStage == 2)
						f.AfterApply();
					f.ApplyStage = 1;
				}
				catch (Exception x)
				{
					AddError("Failed to post-apply", f, x);
				}
			}
		}

		private void AfterGroupApply()
		{
					foreach(Filter f in this.mFilterList)
					{
						try
						{
							if (!f.Enabled)
								continue;
					
							// Only filters whose group start succeeded get AfterGroupApply, and
							// every enabled filter ends at stage 0.
							if (f.ApplyStage == 1)
								f.AfterGroupApply();
							f.ApplyStage = 0;
						}
						catch (Exception x)
						{
							AddError("Failed to post-group-apply", f, x);
						}
					}
		}

		/// <summary>
		/// With a current item, the error replaces that item's PreviewError; otherwise one shared
		/// Error object goes to every item. A PreviewError set before stage 2 makes that item skip
		/// filtering.
		/// </summary>
		private void AddError(string Msg, Filter f, Exception ex)
		{
			string specFilter = string.Empty;
			if (f != null)
			{
				specFilter = " on the filter '" + f.InstanceName + "' ";
			}

			Error err = new Error (string.Format("{0}{1} with error: \n{2}", Msg, specFilter, ex.Message),
				this.CurrentRenameItem != null ? this.CurrentRenameItem.FullPath : null, ex
				);

			if (this.CurrentRenameItem != null)
			{
				this.CurrentRenameItem.PreviewError = err;
			}
			else
			{
				// add general error to ALL items
				foreach(RenameItem ri in this.mRenameItemList)
				{
					ri.PreviewError = err;
				}
			}
		}

		/// <summary>
		/// Only sets a flag that is checked per item, so the item in progress finishes and group
		/// end still runs.
		/// </summary>
		public void Abort()
		{
			this.mAborted = true;
		}
	}
}
