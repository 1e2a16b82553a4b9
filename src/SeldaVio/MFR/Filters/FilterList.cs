using System;
using System.Xml;
using System.Collections;

namespace SeldaVio.MFR.Filters
{
	/// <summary>
	/// Handles a list of applied filters.
	/// </summary>
	[Serializable]
	public class FilterList : CollectionBase
	{
		/// <summary>
		/// Adds a filter to the filters list.
		/// </summary>
		/// <param name="f">the Filter to add</param>
		/// <returns>index of the new or existing filter</returns>
		public int Add(Filter f)
		{
			// Uses reference or Equals identity; an existing filter is not added twice and its
			// index is returned.
			int index = this.List.IndexOf (f);
			if (index >= 0)
				return index; // filter already exist			

			index = this.List.Add (f);
			this.OnFilterAdded(f);
			return index;
		}

		public void Insert(int index, Filter f)
		{
			// Duplicates are silently ignored, so the index the caller expects may hold another
			// filter.
			if (this.List.Contains(f))
				return;
			this.List.Insert(index, f);
			this.OnFilterAdded (f);
		}

		public void AddRange(FilterList fl)
		{
			foreach(Filter f in fl)
			{
				this.Add (f);
			}
		}

		public Filter Add(FilterInfoAttribute fi)
		{
			Filter f = this.CreateFilter (fi);
			if (f != null)
				this.Add (f);
			return f;
		}

		public Filter Insert(int index, FilterInfoAttribute fi)
		{
			Filter f = this.CreateFilter (fi);
			if (f != null)
				this.Insert (index, f);
			return f;
		}

		public string GenerateFilterName(FilterInfoAttribute FilterInfo)
		{
			int FilterCount = 0;
			foreach(object o in this)
			{
				if (((Filter)o).GetType().Equals(FilterInfo.FilterType))
				{
					// if this filter instance is of the same filter type
					FilterCount++;
				}
			}
			if (FilterCount == 0)
				return FilterInfo.Name;
			else
				return FilterInfo.Name + " (" + (FilterCount + 1).ToString() + ")";
		}

		private Filter CreateFilter(FilterInfoAttribute fi)
		{
			Filter ret = CreateFilterInternal(fi);
			if (ret != null)
			{
				ret.InstanceName = this.GenerateFilterName(fi);
				// 7.1 - new filters are Enabled by defaults:
				ret.Enabled = true;
			}
		
			return ret;
		}

		private static Filter CreateFilterInternal(FilterInfoAttribute fi)
		{
			// FilterType is set only by FilterGroups, so attributes not seen there fail here.
			if (fi.FilterType == null)
			{
				throw new Exception("FilterType for this FilterInfoAttribute is null: " + fi.Name);
			}

			Filter f = null;
			try{
				f = Filter.CreateFilterFromType (fi.FilterType);
			}
			catch (Exception ex)
			{
				string Msg = string.Format("Could not add filter '{0}'. Filter creation failed.", fi.FilterType.ToString());
				Context.Current.RaiseError(Msg, ex);
				return null;
			}

			try
			{
				// try to load configuration and initialize filter:
				System.Xml.XmlNode filtersNode = Context.Current.ConfigManager.GetConfigNode("Filters");
				XmlNode FilterConfig = Context.Current.ConfigManager.GetConfigNode(filtersNode, f.GetType().Name);

				// A missing config node was created empty by GetConfigNode, so a first use falls
				// into this branch.
				if (FilterConfig.InnerXml == string.Empty)
				{
					// no config: use default values
					return f;
				}
				else
				{
					// Only the first child of the filter's config node is loaded; Load's result
					// replaces f.
					return f.Load(FilterConfig.ChildNodes[0]);
				}
			}
			catch (Exception ex)
			{
				// this filter will have no initializing configuration
				string Msg = string.Format("Failed to restore filter '{0}'", fi.FilterType.ToString());
				Context.Current.RaiseError(Msg, ex);
				// A config failure still returns the created filter, with defaults.
				return f;
			}
		}

		private void OnFilterAdded(Filter f)
		{
			f.Changed += new EventHandler(Filter_Changed);
		}

		/// <summary>
		/// Detaches the Changed handler, so a filter added back is not handled twice.
		/// </summary>
		public void Remove(Filter f)
		{
			this.List.Remove (f);
			f.Changed -= new EventHandler(Filter_Changed);
		}

		public int IndexOf(Filter f)
		{
			return this.List.IndexOf (f);
		}

		public Filter this[int index]
		{
			get { return (Filter)this.InnerList[index];  }
		}

		public bool IsFilterNameExist (string Name)
		{
			foreach(object o in this)
			{
				if (((Filter)o).InstanceName == Name)
					return true;
			}
			return false;
		}

		public int GetEnabledCount()
		{
			int count = 0;
			foreach(object o in this)
			{
				if (((Filter)o).Enabled)
					++count;
			}
			return count;
		}

		public event EventHandler FilterChanged;
		private void Filter_Changed(object sender, EventArgs e)
		{
			if (this.List.Contains(sender) && FilterChanged != null)
			{
				FilterChanged(this, EventArgs.Empty);
			}
		}

		public void Save(XmlWriter xw)
		{
			xw.WriteStartElement("FilterList");
			foreach(object o in this)
			{
				((Filter)o).SaveBaseFilter (xw);
			}
			xw.WriteEndElement();
		}

		public void Load(XmlNode ParentNode)
		{
			// Cleared first, so a throw partway through leaves a partly filled list.
			Clear();
			// A missing FilterList element gives null and throws on ChildNodes.
			XmlNode node = ParentNode.SelectSingleNode("FilterList");
			foreach(XmlNode n in node.ChildNodes)
			{
				if (n.Name != "Filter")
				{
					continue;
				}
				// create filter by its full class name:
				Filter f = Filter.LoadFilter (n);
				// add only if instance name is ok...
				string InstName = f.InstanceName;
				if (InstName != null && InstName != string.Empty)
				{
					this.Add(f);
				}
				else
				{
					throw new Exception("Filter Name is invalid for filter type " + f.GetType().ToString());
				}
			}
		}
	}
}
