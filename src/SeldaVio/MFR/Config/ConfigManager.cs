/*
 * Keeps application settings in one XML document held in memory, read from the file path given to
 * the constructor, or started as an empty MFR-Config root when that file is missing or fails to
 * load. Lookups go through GetConfigNode, which resolves an XPath relative to a root node (the
 * document element when null) and, unless told otherwise, builds the missing elements. The typed
 * SetValue and GetValue overloads store everything as element inner text, and the readers fall
 * back to the caller's default on a missing, empty, unparsable or out-of-range value. The form and
 * combo box helpers build on these, and changes reach disk only through Save.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace SeldaVio.MFR.Config
{
	public class ConfigManager
	{
		private string mConfigFilePath;
		private XmlDocument ConfigXML;

		/// <summary>
		/// The document holds only a declaration and an empty MFR-Config root, so DocumentElement
		/// is never null for later lookups.
		/// </summary>
		private XmlDocument GenerateNewConfigFile()
		{
			XmlDocument doc = new XmlDocument();

			doc.AppendChild(doc.CreateXmlDeclaration ("1.0", "utf-8", ""));
			doc.AppendChild(doc.CreateElement ("MFR-Config"));

			return doc;
		}

		private void CreateNewConfigFile()
		{
			ConfigXML = GenerateNewConfigFile();
		}

		/// <summary>
		/// Appends one new element per '/'-separated step and recurses on the rest, returning the
		/// deepest one; e.g. 'Filters/Case' appends Filters under RootNode, then Case under
		/// Filters, and the empty remainder ends the recursion. It never checks for an existing
		/// child of that name. RootNode must belong to ConfigXML, since that document creates the
		/// new elements.
		/// </summary>
		public XmlNode CreateConfigNode (XmlNode RootNode, string xpath)
		{
			if (xpath == string.Empty)
			{
				return RootNode;
			}
            
			string[] SplittedXpath = xpath.Split ('/');
			string CurNode = SplittedXpath[0];

			// The rest is cut from the original string rather than rebuilt from the pieces; e.g.
			// 'A/B/C' gives CurNode 'A' and rest '/B/C', which becomes 'B/C' once the leading
			// slash is stripped.
			string RestOfTheElements = xpath.Substring(SplittedXpath[0].Length);
			if (RestOfTheElements.StartsWith("/"))
			{
				RestOfTheElements = RestOfTheElements.Substring(1);
			}

			// create the element
			RootNode = RootNode.AppendChild (ConfigXML.CreateElement(CurNode));

			return CreateConfigNode(RootNode, RestOfTheElements);
		}

		/// <summary>
		/// With Create false, the result is null when nothing matches; with Create true,
		/// CreateConfigNode builds the path only after SelectSingleNode finds nothing.
		/// </summary>
		public XmlNode GetConfigNode (XmlNode RootNode, string xpath, bool Create)
		{
			if (RootNode == null)
			{
				RootNode = ConfigXML.DocumentElement;
			}

			if (xpath == string.Empty)
			{
				return RootNode;
			}
            
			XmlNode node = RootNode.SelectSingleNode (xpath);
			if (node == null && Create)
			{
				node = CreateConfigNode(RootNode, xpath);
			}

			return node;
		}

		/// <summary>
		/// This overload creates by default, so even a read through it adds the missing elements to
		/// the document.
		/// </summary>
		public XmlNode GetConfigNode (XmlNode RootNode, string xpath)
		{
			return this.GetConfigNode (RootNode, xpath, true);
		}

		/// <summary>
		/// The path is the object's runtime type name as a single step, not its declared type.
		/// </summary>
		public XmlNode GetConfigNode(XmlNode RootNode, object Object)
		{
			return this.GetConfigNode(RootNode, Object.GetType().Name);
		}

		public XmlNode GetConfigNode (string xpath)
		{
			return GetConfigNode(null, xpath);
		}

		/// <summary>
		/// Setters go through the creating lookup, so a missing path is built before its text is
		/// written.
		/// </summary>
		public void SetValue(XmlNode RootNode, string xpath, string val)
		{
			XmlNode n = GetConfigNode(RootNode, xpath);
			n.InnerText = val;
		}

		public void SetValue (XmlNode RootNode, string xpath, int val)
		{
			XmlNode n = GetConfigNode(RootNode, xpath);
			n.InnerText = val.ToString();
		}

		public void SetValue (XmlNode RootNode, string xpath, bool val)
		{
			XmlNode n = GetConfigNode(RootNode, xpath);
			// bool.ToString gives 'True' or 'False', which bool.Parse in the bool reader accepts
			// back.
			n.InnerText = val.ToString();
		}

		public string GetValue (string xpath, string DefVal)
		{
			return this.GetValue(null, xpath, DefVal);
		}

		public int GetValue(string xpath, int DefVal)
		{
			return GetValue(xpath, DefVal, int.MinValue, int.MaxValue);
		}

		public int GetValue(string xpath, int DefVal, int MinLegal, int MaxLegal)
		{
			return GetValue(null, xpath, DefVal, MinLegal, MaxLegal);
		}

		/// <summary>
		/// The default's own string is passed as the fallback text, so a missing node parses back
		/// to DefVal. Parse failures and values outside the inclusive MinLegal..MaxLegal range also
		/// give DefVal; e.g. with a range of 0..100, a stored '250' returns DefVal and '100'
		/// returns 100.
		/// </summary>
		public int GetValue(XmlNode RootNode, string xpath, int DefVal, int MinLegal, int MaxLegal)
		{
			string strValue = GetValue(RootNode, xpath, DefVal.ToString());
			try
			{
				int val = int.Parse(strValue);
				if (val < MinLegal || val > MaxLegal)
				{
					return DefVal;
				}
				return val;
			}
			catch
			{
				return DefVal;
			}
		}

		public int GetValue(XmlNode RootNode, string xpath, int DefVal)
		{
			return GetValue(RootNode, xpath, DefVal, int.MinValue, int.MaxValue);
		}

		public bool GetValue(string xpath, bool DefVal)
		{
			return GetValue(null, xpath, DefVal);
		}

		public bool GetValue(XmlNode RootNode, string xpath, bool DefVal)
		{
			string strValue = GetValue(RootNode, xpath, DefVal.ToString());
			try
			{
				return bool.Parse(strValue);
			}
			catch
			{
				return DefVal;
			}
		}

		/// <summary>
		/// Looks up without creating, so a check never adds elements.
		/// </summary>
		public bool IsValueExist(XmlNode RootNode, string xpath)
		{
			return (GetConfigNode(RootNode, xpath, false) != null);
		}

		/// <summary>
		/// Empty text counts as missing, so an element that exists but holds nothing returns
		/// DefVal.
		/// </summary>
		public string GetValue(XmlNode RootNode, string xpath, string DefVal)
		{
			XmlNode n = GetConfigNode(RootNode, xpath, false);
			if (n == null || n.InnerText == string.Empty)
			{
				return DefVal;
			}
			return n.InnerText;
		}

		public void SetXml(XmlNode RootNode, string xpath, string xml)
		{
			XmlNode n = GetConfigNode(RootNode, xpath);
			// Replaces all children with the parsed markup; malformed markup makes the InnerXml
			// setter throw.
			n.InnerXml = xml;
		}

		public string GetXml(XmlNode RootNode, string xpath)
		{
			XmlNode n = GetConfigNode(RootNode, xpath, false);
			// Returns null when the node is missing, unlike the string reader, which falls back to
			// a default.
			return n == null ? null : n.InnerXml;
		}

		public void Save()
		{
			ConfigXML.Save (this.mConfigFilePath);
		}

		/// <summary>
		/// On any load failure, the in-memory document is replaced by a fresh empty one before the
		/// error is raised, so the manager stays usable; the unreadable file stays on disk until a
		/// Save overwrites it.
		/// </summary>
		private void Load()
		{
			ConfigXML = new XmlDocument();
			try
			{
				ConfigXML.Load(this.mConfigFilePath);
			}
			catch (Exception e)
			{				
				// unexpected encoding - let's go over it:
				this.CreateNewConfigFile();
				Context.Current.RaiseError("Failed to load configuration file " + this.mConfigFilePath, e);
			}
		}

		public ConfigManager(string ConfigFilePath)
		{
			this.mConfigFilePath = ConfigFilePath;
			// A missing file is not created here; it first appears on disk with Save.
			if (!System.IO.File.Exists(this.mConfigFilePath))
			{
				CreateNewConfigFile();
				return;
			}
			Load();
		}

		/// <summary>
		/// LoadLastValues defaults to true when absent, and false leaves the form unchanged. Each
		/// stored value falls back to the form's current one, and the lookup adds the form's node
		/// when it is missing.
		/// </summary>
		public void LoadFormConfig(Form form, XmlNode RootNode, string xpath)
		{
			XmlNode ConfigNode = this.GetConfigNode (RootNode, xpath);
			// must be placed before setting width and height:
			if (this.GetValue(ConfigNode, "LoadLastValues", true))
			{
				// maximized is saved separatly because forms with MaximizeBox=false does not get
				// maximized, so this value will stay set to maximized forever...
				if (this.GetValue(ConfigNode, "Maximized", form.WindowState == FormWindowState.Maximized))
				{
					form.WindowState = FormWindowState.Maximized;
				}
				else
				{
					form.WindowState = FormWindowState.Normal;
				}

				// set width/ height first:
				int width = this.GetValue (ConfigNode, "Width", form.Width);
				int height = this.GetValue (ConfigNode, "Height", form.Height);
				form.Width = width;
				form.Height = height;
				// set position later if any:
				form.Top = this.GetValue(ConfigNode, "Top" , form.Top);
				form.Left = this.GetValue (ConfigNode, "Left", form.Left);

			}
		}

		/// <summary>
		/// A minimized form writes nothing, so the last normal or maximized values are kept.
		/// </summary>
		public void SaveFormConfig (Form form, XmlNode RootNode, string xpath)
		{
			if (form.WindowState == FormWindowState.Minimized)
				return; // do not save minimized
			XmlNode ConfigNode = this.GetConfigNode(RootNode, xpath);
			SetValue (ConfigNode, "Maximized", form.WindowState == FormWindowState.Maximized);
			SetValue (ConfigNode, "Width", form.Width);
			SetValue (ConfigNode, "Height", form.Height);
			SetValue (ConfigNode, "Top", form.Top);
			SetValue (ConfigNode, "Left", form.Left);
		}

		/// <summary>
		/// The stored Values string is split on Separator and appended to the combo's existing
		/// items; an empty string still splits into one empty item. CurIndex is limited to 0..100
		/// and reset to 0 when it passes the item count; e.g. with 3 items, a stored 5 selects item
		/// 0. MaxValues, limited to 1..1000, goes into combo.Tag.
		/// </summary>
		public void LoadComboConfig(ComboBox combo, XmlNode RootNode, string xpath,
			string DefVals, char Separator, int DefMaxVals)
		{
			XmlNode ConfigNode = this.GetConfigNode(RootNode, xpath);
			// init combo :
			string[] f = this.GetValue (ConfigNode, "Values", DefVals).Split (Separator);
			combo.Items.AddRange (f);

			int CurIndex = this.GetValue(ConfigNode, "CurIndex", 0, 0, 100);
			if (CurIndex >= combo.Items.Count)	// wrong config
				CurIndex = 0;
			combo.SelectedItem = combo.Items[CurIndex];

			combo.Tag = this.GetValue(ConfigNode, "MaxValues", DefMaxVals, 1, 1000);
		}

		/// <summary>
		/// Each item gets a leading separator, and then the first character is dropped; e.g. items
		/// a and b give ',a,b' and then 'a,b'. With no selection, SelectedIndex is -1, which falls
		/// outside 0..100 when it is read back, so it loads as 0.
		/// </summary>
		public void SaveComboConfig(ComboBox combo, XmlNode RootNode, string xpath, char Separator)
		{
			XmlNode ConfigNode = this.GetConfigNode(RootNode, xpath);

			string Values = "";
			foreach(string s in combo.Items)
			{
				Values += Separator + s;
			}

			if (Values.Length > 0)
				Values = Values.Substring(1);

			SetValue(ConfigNode, "Values", Values);
			SetValue(ConfigNode, "CurIndex", combo.SelectedIndex);
		}

		/// <summary>
		/// An absent file is a no-op, and delete failures are rethrown wrapped with the path. The
		/// in-memory document is kept, so a later Save writes the file again.
		/// </summary>
		public void DeleteConfigFile()
		{
			if (!File.Exists(mConfigFilePath))
				return;
			try
			{
				File.Delete(mConfigFilePath);
			}
			catch (Exception x)
			{
				throw new Exception("Error deleting configuration file " + mConfigFilePath, x);
			}
		}
	}
}
