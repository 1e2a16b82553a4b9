using System;
using System.Xml;

namespace SeldaVio.MFR.Filters
{
	/// <summary>
	/// A rule that computes the new name of each item. The Applier calls the hooks around the
	/// run and around each item, and Apply on each item's target value. A filter is saved as one
	/// &lt;Filter&gt; element holding its class name, instance name, Enabled and its own settings.
	/// </summary>
	public abstract class Filter
	{
		/// <summary>
		/// How far the Applier got with this filter in the current run.
		/// </summary>
		public int ApplyStage;
		public bool Enabled;
		public string InstanceName;

		/// <summary>
		/// Raised when a setting of the filter changes.
		/// </summary>
		public event EventHandler Changed;

		protected void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// When true the Applier calls Apply() and the filter sets the values itself; otherwise it
		/// calls Apply(ref string) on the value of ApplyTarget.
		/// </summary>
		public virtual bool IsCustomApply
		{
			get { return false; }
		}

		private ApplyTarget mApplyTarget = new ApplyTarget();
		public ApplyTarget ApplyTarget
		{
			get { return mApplyTarget; }
		}

		public abstract void Apply(ref string Value);

		public virtual void Apply()
		{
		}

		#region Apply hooks

		public virtual void BeforeGroupApply()
		{
		}

		public virtual void BeforeApply()
		{
		}

		public virtual void AfterApply()
		{
		}

		public virtual void AfterGroupApply()
		{
		}

		#endregion

		#region Create, Save & Load

		public static Filter CreateFilterFromType(Type FilterType)
		{
			return (Filter)Activator.CreateInstance(FilterType);
		}

		protected abstract void SaveSettings(XmlWriter xw);

		protected abstract void LoadSettings(XmlNode FilterNode);

		public void SaveBaseFilter(XmlWriter xw)
		{
			xw.WriteStartElement("Filter");
			xw.WriteAttributeString("Type", this.GetType().FullName);
			xw.WriteElementString("InstanceName", InstanceName);
			xw.WriteElementString("Enabled", Enabled.ToString());
			SaveSettings(xw);
			xw.WriteEndElement();
		}

		/// <summary>
		/// Reads a &lt;Filter&gt; element into this filter.
		/// </summary>
		/// <returns>This filter</returns>
		public Filter Load(XmlNode FilterNode)
		{
			InstanceName = FilterNode.SelectSingleNode("InstanceName").InnerText;
			Enabled = bool.Parse(FilterNode.SelectSingleNode("Enabled").InnerText);
			LoadSettings(FilterNode);
			return this;
		}

		/// <summary>
		/// Creates the filter named by a &lt;Filter&gt; element and loads it.
		/// </summary>
		public static Filter LoadFilter(XmlNode FilterNode)
		{
			Type t = Type.GetType(FilterNode.Attributes["Type"].Value, true);
			return CreateFilterFromType(t).Load(FilterNode);
		}

		#endregion
	}
}
