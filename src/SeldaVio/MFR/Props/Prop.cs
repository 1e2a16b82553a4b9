/*
 * Identifies a property by its group ID and property ID, both plain strings, so it is cheap to
 * build and can serve as a dictionary or cache key. Equality and hashing use only those two
 * strings. PropGroupInfo and PropInfo look the IDs up through the PropList singleton on every
 * read, and Valid, PropGroupName and PropName fall back to the raw IDs when a lookup fails, so
 * ToString still works for properties that no longer exist.
 */
using System;
using System.Xml.Serialization;

namespace SeldaVio.MFR.Props
{
    // This class holds the prop group ID an prop ID (both strings)
    // Use this class as unique identifier for property objects.
    // This class is very fast when contructed, therfore it's used
    // as a cache key

    [Serializable]
    public class Prop
    {
        public string PropGroupId;
        public string PropId;

        #region Constructors

        public Prop()
        {
        }

        public Prop(string PropertyGroupID, string PropertyID)
        {
            this.PropGroupId = PropertyGroupID;
            this.PropId = PropertyID;
        }

        public Prop(PropGroupInfo pgi, PropInfo pi)
        {
            PropGroupId = pgi.ID;
            PropId = pi.Key;
        }

        #endregion

        #region Property Access

        /// <summary>
        /// Not serialized; looked up in PropList on each read and null when no loaded group has
        /// this ID.
        /// </summary>
        [XmlIgnore]
        public SeldaVio.MFR.Props.PropGroupInfo PropGroupInfo
        {
            get
            {
                return PropList.Instance[PropGroupId];
            }
        }

        [XmlIgnore]
        public PropInfo PropInfo
        {
            get
            {
                // Throws NullReferenceException when the group does not resolve, which is why
                // Valid tests PropGroupInfo before PropInfo.
                return PropGroupInfo.GetPropertyInfo(PropId);
            }
        }

        [XmlIgnore]
        public bool Valid
        {
            get
            {
                if (this.PropGroupInfo == null)
                {
                    return false;
                }
                if (this.PropInfo == null)
                {
                    return false;
                }
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Falls back to the stored ID so text can still be shown for a group that is not loaded.
        /// </summary>
        private string PropGroupName
        {
            get
            {
                if (this.PropGroupInfo != null)
                {
                    return PropGroupInfo.Name;
                }
                return PropGroupId;
            }
        }

        private string PropName
        {
            get
            {
                if (this.Valid)
                {
                    return PropInfo.Name;
                }
                return PropId;
            }
        }

        /// <summary>
        /// For a group ID "A" and property ID "B" that do not resolve, this gives "A/B".
        /// </summary>
        public override string ToString()
        {
            return PropGroupName + "/" + PropName;
        }

        #region Equals & GetHashCode

        public override bool Equals(object obj)
        {
            if (!(obj is Prop))
            {
                return false;
            }
            Prop p = (Prop)obj;
            // Compares the other object's IDs with this one's by string equality, so two Props
            // whose IDs are both null are equal.
            return Equals(p.PropGroupId, p.PropId);
        }

        public bool Equals(string PropGroupID, string PropID)
        {
            return PropGroupID == this.PropGroupId && PropID == this.PropId;
        }

        public override int GetHashCode()
        {
            // Hashing the "group~property" string keeps GetHashCode consistent with Equals, since
            // equal ID pairs always build the same string.
            return this.GetUID().GetHashCode();
        }

        #endregion

        private string GetUID()
        {
            return Prop.GetUID(PropGroupId, PropId);
        }

        /// <summary>
        /// For example ("File", "Size") gives "File~Size".
        /// </summary>
        public static string GetUID(string PropertyGroupId, string PropertyId)
        {
            return PropertyGroupId + "~" + PropertyId;
        }
    }
}
