using System;
using System.Xml;
using System.Xml.Serialization;

namespace SeldaVio.MFR.Props
{
    // this class is used to serialize Headers (ListView columns)
    // a Header object holds a Prop and a Preview flag

    [Serializable]
    public class Header
    {
        public Prop Prop;
        /// <summary>
        /// Written under the element name "Preview" so that saved XML keeps loading.
        /// </summary>
        [XmlElement("Preview")]  // keeps it backward compatible
        public bool IsPreview;

        // Column width is only serialized with HeaderList

        private int mColWidth = -1;

        /// <summary>
        /// Any negative width means "not set", and the property's default width is used. Reading
        /// the default needs a valid Prop.
        /// </summary>
        public int ColWidth
        {
            // Throws if Prop does not resolve to a known property group.
            get { if (mColWidth >= 0) return mColWidth; return Prop.PropInfo.DefaultColWidth; }
            set { mColWidth = value; }
        }

        /// <summary>
        /// The parameterless constructor is needed by XmlSerializer.
        /// </summary>
        public Header()
        {
        }

        public Header(Prop Prop, bool Preview)
        {
            this.Prop = Prop;
            this.IsPreview = Preview;
        }

        public Header(String PropertyGroupID, String PropertyID, bool Preview)
        {
            Prop = new Prop(PropertyGroupID, PropertyID);
            IsPreview = Preview;
        }

        public Header(PropGroupInfo pgi, PropInfo pi, bool Preview)
        {
            Prop = new Prop(pgi, pi);
            IsPreview = Preview;
        }

        public override string ToString()
        {
            string s = Prop.PropInfo.ToString();
            if (IsPreview)
            {
                s += " [Preview]";
            }
            return s;
        }

        /// <summary>
        /// Value equality, used by SortFieldInfoList.Find. Prop must not be null.
        /// </summary>
        public bool IsEqual(Header h2)
        {
            return IsPreview == h2.IsPreview && Prop.Equals(h2.Prop);
        }
    }
}
