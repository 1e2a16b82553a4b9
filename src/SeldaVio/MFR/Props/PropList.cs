/*
 * Builds, once per process, the table of every property group type found by reflection in the
 * assemblies loaded at that time. The first read of Instance scans each module for concrete
 * subclasses of PropGroupInfo, creates each through its parameterless constructor, and keeps those
 * whose Init does not throw and whose EndInit returns true. The kept groups are stored in a
 * Hashtable keyed by ID and in an array sorted once. The remaining methods search that array for
 * display categories, the properties in a category, and the group owning a given PropInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace SeldaVio.MFR.Props
{
    // this class is a singaleton class that stores all property groups defined in the assembly

    public sealed class PropList
    {
        #region Singleton

        private static PropList mInstance = null;

        /// <summary>
        /// Created on first access; the scan runs only then, so assemblies loaded afterwards are
        /// not seen.
        /// </summary>
        public static PropList Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new PropList();
                }
                return mInstance;
            }
        }

        #endregion

        #region Private members

        private Hashtable mList;
        private PropGroupInfo[] mInfos;

        #endregion

        private PropList()
        {
            mList = new Hashtable();

            // get all the property groups
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (System.Reflection.Module module in asm.GetModules())
                {
                    // get all types
                    foreach (Type type in module.GetTypes())
                    {
                        // Abstract types are skipped because CreateInstance cannot build them.
                        if (!type.IsAbstract && type.IsSubclassOf(typeof(PropGroupInfo)))
                        {
                            // create an instance from type info
                            PropGroupInfo pgi = (PropGroupInfo)type.InvokeMember(
                                null, System.Reflection.BindingFlags.CreateInstance
                                , null, null, new object[] { });
                            // A group whose Init throws or whose EndInit returns false is left out
                            // without notice; two groups with the same ID leave only the one
                            // scanned last.
                            try
                            {
                                pgi.Init();
                                if (pgi.EndInit())
                                {
                                    mList[pgi.ID] = pgi;
                                }
                            }
                            catch
                            {
                                // ignore
                            }
                        }

                    }
                }

            // Save a sorted array
            ArrayList al = new ArrayList(this.mList.Count);
            al.AddRange(mList.Values);
            // ArrayList.Sort uses the default comparer, so with two or more groups PropGroupInfo
            // has to implement IComparable or Sort throws InvalidOperationException.
            al.Sort();
            mInfos = (PropGroupInfo[])al.ToArray(typeof(PropGroupInfo));

        }

        #region Property Access

        public PropGroupInfo this[string ID]
        {
            // Hashtable returns null for an unknown ID instead of throwing, which Prop.Valid
            // relies on to report a missing group.
            get { return (PropGroupInfo)mList[ID]; }
        }

        public PropGroupInfo[] List
        {
            get { return mInfos; }
        }

        #endregion

        #region Display Categories Cache

        public string[] GetAllDisplayCategries()
        {
            // The Hashtable serves as a set: assigning the same category key again replaces the
            // entry, so each category appears once.
            Hashtable ht = new Hashtable(10);
            foreach (PropGroupInfo info in List)
            {
                foreach (PropInfo pinfo in info.PropInfos)
                {
                    ht[pinfo.DisplayCategory] = null;
                }
            }
            string[] names = new string[ht.Keys.Count];
            ht.Keys.CopyTo(names, 0);
            // Returned in ordinal-insensitive default string order so callers get a stable,
            // alphabetical list.
            Array.Sort<string>(names); // sorting with strongly typed names
            return names;
        }

        /// <summary>
        /// Results come in sorted group order, then each group's property order; an empty array
        /// when no property has that category.
        /// </summary>
        public PropInfo[] GetPropInfosForCategory(string CategoryDisplay)
        {
            ArrayList al = new ArrayList(20);
            foreach (PropGroupInfo info in List)
            {
                foreach (PropInfo pinfo in info.PropInfos)
                {
                    if (pinfo.DisplayCategory == CategoryDisplay)
                    {
                        al.Add(pinfo);
                    }
                }
            }
            return (PropInfo[])al.ToArray(typeof(PropInfo));
        }

        public PropGroupInfo FindPropGroupInfoForPropInfo(PropInfo pi)
        {
            foreach (PropGroupInfo pgi in List)
            {
                // Array.IndexOf matches with PropInfo.Equals; the first group in sorted order that
                // holds the PropInfo wins, and null is returned when none does.
                if (Array.IndexOf(pgi.PropInfos, pi) >= 0)
                {
                    return pgi;
                }
            }
            return null;
        }

        #endregion

    }
}
