using System;
using System.Xml.Serialization;

using SeldaVio.MFR.Props;

namespace SeldaVio.MFR.Sort
{
    /// <summary>
    /// Information for a single sort field (header prop and Desc flag)
    /// </summary>
    [Serializable]
    public class SortFieldInfo
    {
        // Private data
        private Header mHI;

        // Public data (Serialize friendly)
        public bool SortDesc;

        /// <summary>
        /// Exposed as a property so XmlSerializer writes it out with the public SortDesc field.
        /// </summary>
        public Header Header
        {
            get { return mHI; }
            set { mHI = value; }
        }

        /// <summary>
        /// The parameterless constructor is needed by XmlSerializer.
        /// </summary>
        public SortFieldInfo()
        {
        }

        public SortFieldInfo(Header hi)
        {
            mHI = hi;
        }

        public SortFieldInfo(Header hi, bool SortDesc)
            : this(hi)
        {
            this.SortDesc = SortDesc;
        }

        /// <summary>
        /// Example: "Group/Name [Preview] (DESC)". Header must be set, or this throws.
        /// </summary>
        public override string ToString()
        {
            return mHI.ToString() + (SortDesc ? " (DESC)" : String.Empty);
        }

    }
}
