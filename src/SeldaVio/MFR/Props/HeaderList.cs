/*
 * Keeps the ordered list of ListView column headers and turns it to and from XML with
 * XmlSerializer. Save returns the list's root element as a string and Load reads such a string
 * back. RemoveInvalid drops headers whose group or property no longer resolves through PropList,
 * for example after loading stored columns.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// This list is used to save and load the header list (ListView columns).
    /// It basically just uses the Header class and CollectionBase.
    /// </summary>
    [Serializable]
    public class HeaderList : CollectionBase
    {

        public HeaderList()
            : base()
        {
        }

        public int Add(Header h)
        {
            return base.List.Add(h);
        }

        public Header this[int index]
        {
            get { return (Header)base.List[index]; }
        }

        public void Remove(Header h)
        {
            base.List.Remove(h);
        }

        public void RemoveInvalid()
        {
            // Walks backward so RemoveAt only shifts items already checked; with three items where
            // index 1 is invalid, removing it leaves index 0 still to be visited and unmoved.
            for (int i = this.Count - 1; i >= 0; --i)
            {
                if (!this[i].Prop.Valid)
                {
                    this.RemoveAt(i);
                }
            }
        }

        private static XmlSerializer GetXmlSerializer()
        {
            return new XmlSerializer(typeof(HeaderList));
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
            // Reparses the output and returns only the root element's OuterXml, which leaves out
            // the XML declaration that the serialized text begins with.
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(sw.ToString());
            return xml.DocumentElement.OuterXml;
        }

        public static HeaderList Load(string xml)
        {
            // Expects text in the form Save produces; XmlSerializer throws
            // InvalidOperationException on XML it cannot read.
            XmlSerializer xs = GetXmlSerializer();
            StringReader sr = new StringReader(xml);
            return (HeaderList)xs.Deserialize(sr);
        }

    }
}
