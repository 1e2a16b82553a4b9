/*
 * Builds a catalog of filter types when constructed, by scanning the first module of the assembly
 * that holds LettersCaseFilter. Each concrete Filter subclass with a FilterInfoAttribute is filed
 * under the attribute's Group, and the attribute's FilterType is set to that class; a type without
 * the attribute is reported through Context and left out. Each group's list is sorted by Name, and
 * the query methods return new arrays built from the hashtable.
 */
using System;
using System.Collections;
using System.Reflection;

namespace SeldaVio.MFR.Filters
{
	using SeldaVio.MFR;
	using SeldaVio.MFR.Config;

	public class FilterGroups
	{
		private Hashtable hash;

		private static bool IsFilter(Type t)
		{
			// IsSubclassOf leaves out Filter itself, and abstract subclasses are skipped.
			return !t.IsAbstract && t.IsSubclassOf(typeof(Filter));
		}

		private static FilterInfoAttribute GetFilterInfo(Type t)
		{
			return FilterInfoAttribute.GetFilterInfo(t);
		}

		private void HashFilterInfo(FilterInfoAttribute fi, Type FilterType)
		{
			// A group's list is created when its first filter arrives.
			if (!this.hash.ContainsKey (fi.Group))
			{
				this.hash[fi.Group] = new ArrayList();
			}
			((ArrayList)this.hash[fi.Group]).Add (fi);

			// assign the actual filter type:
			fi.FilterType = FilterType;
		}

		public FilterGroups()
		{
			this.hash = new Hashtable();
			// run all over the assembly and verify that each FilterInfoAttribute is in place
			Assembly ass = System.Reflection.Assembly.GetAssembly(typeof(LettersCaseFilter));
			// GetModules(false) leaves out resource modules, and only the first module returned is
			// scanned.
			Module mod = ass.GetModules(false)[0];
			Type[] TypeList = mod.GetTypes();
			foreach(Type t in TypeList)
			{
				if (IsFilter(t))
				{
					// is filter:
					FilterInfoAttribute fi = GetFilterInfo(t);
					if (fi == null)
					{
						string Msg = string.Format("Could not add filter '{0}'. FilterInfo attribute is not attached.", t.ToString());
						Context.Current.RaiseError(Msg, null);
					}
					else
					{
						this.HashFilterInfo (fi, t);
					}
				}
			}

			SortFiltersInGroups();
		}

		private void SortFiltersInGroups()
		{
			FilterTitleComparer ftc = new FilterTitleComparer();
			foreach(ArrayList fil in this.hash.Values)
			{
				fil.Sort (ftc);
			}
		}

		public FilterInfoAttribute[] GetGroupFilters(string GroupName)
		{
			if (!this.hash.ContainsKey (GroupName))
			{
				// An unknown group gives an empty array rather than null.
				return new FilterInfoAttribute[0];
			}
			else
			{
				ArrayList listFilters = ((ArrayList)this.hash[GroupName]);
				return (FilterInfoAttribute[])listFilters.ToArray (typeof(FilterInfoAttribute));
			}
		}

		public string[] GetGroupNames()
		{
			string[] ret = new string[this.hash.Count];
			int i=0;
			// The names follow hashtable enumeration order, which is not sorted.
			foreach (string s in this.hash.Keys)
			{
				ret[i++] = s;
			}
			return ret;
		}

		public FilterInfoAttribute[] GetAllFilters()
		{
			ArrayList arr = new ArrayList();
			foreach (ArrayList filters in this.hash.Values)
			{
				arr.AddRange (filters);
			}
			// Sorts again after merging, because each group's order is sorted only within that
			// group.
			arr.Sort (new FilterTitleComparer());
			return (FilterInfoAttribute[])arr.ToArray (typeof(FilterInfoAttribute));
		}

	}

	/// <summary>
	/// Orders FilterInfoAttribute objects ascending by InnerGroupOrder; e.g. 1.5 against 2.0 gives
	/// -1, and equal values give 0.
	/// </summary>
	internal class FilterInnerOrderComparer : IComparer
	{
		#region IComparer Members
		private static string GetErrorMsg(object obj)
		{
			return string.Format("Cannot compare. Type {0} is not {1}", obj.GetType().ToString(), typeof(FilterInfoAttribute).ToString());
		}

		public int Compare(object x, object y)
		{
			if (!(x is FilterInfoAttribute))
			{
				throw new ArgumentException (GetErrorMsg(x), "x");
			}
			if (!(y is FilterInfoAttribute))
			{
				throw new ArgumentException (GetErrorMsg(y), "y");
			}

			double v1 = ((FilterInfoAttribute)x).InnerGroupOrder;
			double v2 = ((FilterInfoAttribute)y).InnerGroupOrder;
			if (v1 > v2)
				return 1;

			return v1==v2 ? 0 : -1; // if equals then 0. else v2 is bigger then -1
		}

		#endregion
	}

	internal class FilterTitleComparer : IComparer
	{
		#region IComparer Members
		public int Compare(object x, object y)
		{
			if (!(x is FilterInfoAttribute))
			{
				throw new ArgumentException ("x");
			}
			if (!(y is FilterInfoAttribute))
			{
				throw new ArgumentException ("y");
			}

			// string.Compare is culture-sensitive, and a null Name sorts before any string.
			return string.Compare (((FilterInfoAttribute)x).Name, ((FilterInfoAttribute)y).Name);
		}
		#endregion
	}
}
