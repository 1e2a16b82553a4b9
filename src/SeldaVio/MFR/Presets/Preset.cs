using System;
using System.IO;
using System.Xml;
using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Props;
using SeldaVio.MFR.Sort;

namespace SeldaVio.MFR.Presets
{
	/// <remarks>
	/// Preset contains all information needed for renaming files and
	/// folders, including filters, property settings and sort operation
	/// </remarks>
	public class Preset : IComparable
	{
		/** Filters **/
		FilterList mFilters;

		/** Headers **/
		HeaderList mHeaderList;

		/** Sort **/
		SortFieldInfoList mSort;

		/// <summary>
		/// A new unsaved preset counts as loaded, since there is no file to read. Only the filter
		/// list is created; headers and sort fields stay null until set or loaded.
		/// </summary>
		public Preset()
		{
			mDesc = string.Empty;
			mLoaded = true;
			mStorePath = null;
			mFilters = new FilterList();
			mHeaderList = null;
			mSort = null;
		}

		/// <summary>
		/// A preset bound to a file starts unloaded, and Load must run before its content is used.
		/// Name is taken from this path.
		/// </summary>
		public Preset(string Path) : this()
		{
			mStorePath = Path;
			mLoaded = false;
		}

		/// <summary>
		/// Returns the filter list. Note that the PRESET
		/// OWNS THE FILTERLIST. Do not save empty filters.
		/// </summary>
		public FilterList FilterList
		{
			get{ return mFilters; }
		}

		/// <summary>
		/// Gets the header list
		/// </summary>
		public HeaderList Headers
		{
			get{ return mHeaderList; }
			set{ mHeaderList = value; }
		}

		/// <summary>
		/// Gets the sort field list
		/// </summary>
		public SortFieldInfoList SortFields
		{
			get{ return mSort; }
			set{ mSort = value; }
		}

		public string Name
		{
			get
			{
				if(!this.Stored)
					return string.Empty;
				return Path.GetFileNameWithoutExtension(mStorePath);
			}
		}

		/// <summary>
		/// Returns a bool that indicates if this
		/// preset is saved in a file.
		/// </summary>
		public bool Stored 
		{ get{ return mStorePath!=null; } }

		string mDesc;
		public string Description
		{ 
			get{ return mDesc; }
			set{ mDesc = value; }
		}

		bool mLoaded;
		/// <summary>Returns a bool value indicating whether
		/// the preset content is loaded</summary>
		public bool Loaded{ get{ return mLoaded; } }

		string mStorePath;
		public string StorePath{ get{ return mStorePath; } }

		const string PresetVer = "1";

		/// <summary>
		/// Copies only the path, description and loaded flag. The clone gets its own empty filter
		/// list and null headers and sort fields.
		/// </summary>
		public Preset Clone()
		{
			Preset p = new Preset();
			p.mStorePath = mStorePath;
			p.mDesc = mDesc;
			p.mLoaded = mLoaded;
			return p;
		}

		#region Save/Load

		/// <summary>
		/// Headers and SortFields are written only when set. The path is recorded only after the
		/// writer has closed, so Stored and Name then refer to the new file.
		/// </summary>
		public void Save(string path)
		{
			XmlTextWriter xtw = new XmlTextWriter(path, System.Text.Encoding.UTF8);
			try
			{
				xtw.WriteStartDocument();
				xtw.WriteStartElement("Preset");
				xtw.WriteAttributeString("Version", PresetVer);

				xtw.WriteElementString("Description", this.Description);

				mFilters.Save(xtw);
				if(mHeaderList != null)
				{
					xtw.WriteStartElement("Headers");
					mHeaderList.Save(xtw);
					xtw.WriteEndElement();
				}
				if(mSort != null)
				{
					xtw.WriteStartElement("SortFields");
					mSort.Save(xtw);
					xtw.WriteEndElement();
				}
				xtw.WriteEndElement();
				xtw.WriteEndDocument();
			}
			finally
			{
				xtw.Close();
			}

			mStorePath = path;
		}

		public void Load()
		{
			if(mStorePath == null)
			{
				throw new Exception("Preset not stored");
			}

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while reading the file.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(mStorePath);

			// load <description>
			mDesc = xmlDoc.DocumentElement.SelectSingleNode("Description").InnerText;

			// load <filter> elements
			mFilters.Load(xmlDoc.DocumentElement);

			// load headers
			XmlNode headersNode = xmlDoc.DocumentElement.SelectSingleNode("Headers");
			// A missing Headers element leaves the current list as it is instead of clearing it.
			// The same holds for SortFields below.
			if(headersNode != null)
			{
				mHeaderList = HeaderList.Load(headersNode.InnerXml);
			}

			// Sort Field
			XmlNode n = xmlDoc.DocumentElement.SelectSingleNode("SortFields");
			if(n != null)
			{
				mSort = SortFieldInfoList.Load(n.InnerXml);
			}

			mLoaded = true;
		}

		public void Delete()
		{
			if(mStorePath == null)
			{
				throw new Exception("Preset not stored");
			}
			File.Delete(mStorePath);
		}
		#endregion


		public override string ToString()
		{
			if(!Stored)
				return "[New Preset]";
			return Name;
		}

		#region IComparable Members

		/// <summary>
		/// Compares by Name. Unsaved presets have an empty name, so they sort before stored ones.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(!(obj is Preset))
				throw new ArgumentException("Cannot compare: object is not Preset");

			Preset p = (Preset)obj;
			return String.Compare(this.Name, p.Name);
		}

		#endregion
	}
}
