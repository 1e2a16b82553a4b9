using System;

namespace SeldaVio.MFR.Filters
{
	/// <summary>
	/// The title and group of a filter class; FilterGroups sets FilterType.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class FilterInfoAttribute : Attribute
	{
		public string Name;
		public string Group;
		public double InnerGroupOrder;
		public Type FilterType;

		public FilterInfoAttribute(string Name, string Group, double InnerGroupOrder)
		{
			this.Name = Name;
			this.Group = Group;
			this.InnerGroupOrder = InnerGroupOrder;
		}

		/// <summary>
		/// Returns null when the type has no FilterInfo attribute.
		/// </summary>
		public static FilterInfoAttribute GetFilterInfo(Type t)
		{
			return (FilterInfoAttribute)Attribute.GetCustomAttribute(t, typeof(FilterInfoAttribute));
		}
	}
}
