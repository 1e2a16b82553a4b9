/*
 * Holds the ordered sort fields that RenameItemComparer applies, where earlier entries take
 * priority. Add keeps at most one entry per header, matching by Header.IsEqual on the preview flag
 * and the Prop IDs, and returns the index of an existing entry instead of adding again. The list
 * round-trips through XmlSerializer as a string holding only its root element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

using SeldaVio.MFR.Props;

namespace SeldaVio.MFR.Sort
{
    /// <summary>
    /// A list of SortFieldInfo objects.
    /// </summary>
    [Serializable]
    public class SortFieldInfoList : System.Collections.CollectionBase
    {
        #region Find

        public SortFieldInfo Find(SeldaVio.MFR.Props.Header hi)
        {
            // Linear scan returning null when nothing matches; each stored entry needs a Header,
            // or IsEqual is called on null.
            foreach (SortFieldInfo sfi in this.List)
            {
                if (sfi.Header.IsEqual(hi))
                {
                    return sfi;
                }
            }
            return null;
        }

        #endregion

        #region Adding Items

        public SortFieldInfo this[int index]
        {
            get { return (SortFieldInfo)base.List[index]; }
        }

        public int Add(SortFieldInfo sfi)
        {
            // On a duplicate header the existing entry and its SortDesc stay and the new one is
            // dropped; adding a field as descending when it is already ascending returns the old
            // index and the field stays ascending.
            SortFieldInfo existing = Find(sfi.Header);
            if (existing != null)
            {
                return base.List.IndexOf(existing);
            }
            else
            {
                return base.List.Add(sfi);
            }
        }

        public int Add(string pgid, string pid, bool preview, bool Desc)
        {
            // Builds the header from raw IDs, then takes the same duplicate check as the other
            // Add.
            SortFieldInfo sfi = new SortFieldInfo(new Header(pgid, pid, preview), Desc);
            return Add(sfi);
        }

        #endregion

        #region Saving & Loading

        private static XmlSerializer GetXmlSerializer()
        {
            return new XmlSerializer(typeof(SortFieldInfoList));
        }

        public void Save(XmlWriter xw)
        {
            GetXmlSerializer().Serialize(xw, this);
        }

        public string Save()
        {
            XmlSerializer xs = GetXmlSerializer();
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, this);
            XmlDocument xml = new XmlDocument();
            // Reparsing keeps only the root element's OuterXml, without the XML declaration.
            xml.LoadXml(sw.ToString());
            return xml.DocumentElement.OuterXml;
        }

        public static SortFieldInfoList Load(string xml)
        {
            XmlSerializer xs = GetXmlSerializer();
            StringReader sr = new StringReader(xml);
            return (SortFieldInfoList)xs.Deserialize(sr);
        }

        #endregion

        #region Public data members

        public bool Empty
        {
            // True only when no sort fields are set.
            get { return this.Count == 0; }
        }

        #endregion
    }
}
