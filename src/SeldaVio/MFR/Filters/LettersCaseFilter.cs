using System;
using System.Text;
using System.Xml;

namespace SeldaVio.MFR.Filters
{
	/// <summary>
	/// Puts the name in lower case, upper case or title case.
	/// </summary>
	[FilterInfo("Letters Case", "Case", 1)]
	public class LettersCaseFilter : Filter
	{
		public enum CaseType
		{
			Lower,
			Upper,
			Title,
		}

		private CaseType mCase = CaseType.Title;
		public CaseType Case
		{
			get { return mCase; }
			set
			{
				if (mCase == value)
					return;
				mCase = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Title case puts each word's first letter upper and the rest lower; a word starts after
		/// any character that is not a letter, digit or apostrophe.
		/// </summary>
		public override void Apply(ref string Value)
		{
			switch (mCase)
			{
				case CaseType.Lower:
					Value = Value.ToLower();
					break;
				case CaseType.Upper:
					Value = Value.ToUpper();
					break;
				default:
					StringBuilder sb = new StringBuilder(Value.ToLower());
					for (int i = 0; i < sb.Length; i++)
					{
						if (i == 0 || !char.IsLetterOrDigit(sb[i - 1]) && sb[i - 1] != '\'')
						{
							sb[i] = char.ToUpper(sb[i]);
						}
					}
					Value = sb.ToString();
					break;
			}
		}

		protected override void SaveSettings(XmlWriter xw)
		{
			xw.WriteElementString("Case", mCase.ToString());
		}

		protected override void LoadSettings(XmlNode FilterNode)
		{
			Case = (CaseType)Enum.Parse(typeof(CaseType), FilterNode.SelectSingleNode("Case").InnerText);
		}
	}
}
