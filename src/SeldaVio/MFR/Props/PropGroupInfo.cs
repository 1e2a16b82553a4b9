using System;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// Describes a property group: its ID, name and properties. PropList creates one of each
    /// non-abstract subclass and calls Init, where the subclass sets ID, Name and PropInfos.
    /// </summary>
    public abstract class PropGroupInfo : IComparable
    {
        private string mID;
        private string mName;
        private PropInfo[] mPropInfos = new PropInfo[0];

        public PropGroupInfo()
        {
        }

        public abstract void Init();

        /// <summary>
        /// True when the group is usable: it has an ID and at least one property.
        /// </summary>
        public bool EndInit()
        {
            return mID != null && mPropInfos.Length > 0;
        }

        public string ID
        {
            get { return mID; }
            protected set { mID = value; }
        }

        public string Name
        {
            get { return mName; }
            protected set { mName = value; }
        }

        public PropInfo[] PropInfos
        {
            get { return mPropInfos; }
            protected set { mPropInfos = value; }
        }

        /// <summary>
        /// Returns null when the group has no property with this key.
        /// </summary>
        public PropInfo GetPropertyInfo(string Key)
        {
            foreach (PropInfo pi in mPropInfos)
            {
                if (pi.Key == Key)
                {
                    return pi;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the group holding one item's values.
        /// </summary>
        public abstract PropertyGroup CreatePropertyGroup();

        public int CompareTo(object obj)
        {
            return String.Compare(this.Name, ((PropGroupInfo)obj).Name);
        }
    }
}
