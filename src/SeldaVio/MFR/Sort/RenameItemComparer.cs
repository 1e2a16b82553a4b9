/*
 * Orders rename items for sorting. Compare walks the sort fields in list order, compares both
 * items' values for that field's header, negates the result for descending fields and returns the
 * first non-zero result. Errors and empty or null values are ranked apart from real values;
 * strings can compare as numbers when the property asks for it; other values use IComparable, or
 * else their display text. When every field ties, each item's Counter decides.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using SeldaVio.MFR.Items;

namespace SeldaVio.MFR.Sort
{
    /// <summary>
    /// This class compares two rename items. It is used for sorting with the IComparer class.
    /// </summary>
    public class RenameItemComparer  : IComparer
    {
        private SortFieldInfoList mSfil;

        public RenameItemComparer(SortFieldInfoList sfil)
        {
            this.mSfil = sfil;
        }

        private int CompareByHeader(Props.Header hi, RenameItem ri1, RenameItem ri2)
        {

            Props.PropStatus ps1 = ri1.GetPropStatus(hi.Prop);
            Props.PropStatus ps2 = ri2.GetPropStatus(hi.Prop);

            // Raw values are read rather than text; an error comes back as the Exception object
            // instead of being thrown.
            object value1 = ps1.GetValueOrException(hi.IsPreview, false);
            object value2 = ps2.GetValueOrException(hi.IsPreview, false);

            int ret1 = 0; // value1 OK
            int ret2 = 0; // value2 OK

            // empty strings are really bad (we want to see them last)
            if (value1 is string && ((string)value1) == String.Empty)
            {
                ret1 = -1;
            }
            else if (value1 == null)
            {
                ret1 = -1;
            }
            else if (value1 is Exception)
            {
                ret1 = -2;
            }

            // empty strings are really bad (we want to see them last)
            if (value2 is string && ((string)value2) == String.Empty)
            {
                ret2 = -1;
            }
            else if (value2 == null)
            {
                ret2 = -1;
            }
            else if (value2 is Exception)
            {
                ret2 = -2;
            }

            // check for return values
            if (ret1 < 0 || ret2 < 0)
            {
                // Errors rank -2, empty or null -1, real values 0. Ascending, an error against an
                // empty gives -2 - (-1) = -1 and an empty against a value gives -1 - 0 = -1, so
                // the first item goes before; two empties give 0 and the next field decides.
                return ret1 - ret2; // 0, negative or positive
            }

            // numeric sort for strings
            if (value1 is string && value2 is string && hi.Prop.PropInfo.UseNumericSort)
            {
                // Compares "9" and "10" as 9 and 10; text that does not parse becomes
                // Int32.MaxValue, so it follows every number and ties with other such text.
                return Str2Num((string)value1).CompareTo(Str2Num((string)value2));
            }
            // IComparable
            else if (value1 is IComparable && value2 is IComparable)
            {
                // CompareTo on values of different types, such as an int against a string, can
                // throw ArgumentException.
                return ((IComparable)value1).CompareTo(value2);
            }

            // String comparison
            string s1 = ps1.GetDisplayText(value1).Text;
            string s2 = ps2.GetDisplayText(value2).Text;
            // String.Compare here uses the current culture.
            return String.Compare(s1, s2);
        }

        private static int Str2Num(string s)
        {
            if (s == String.Empty)
            {
                return Int32.MaxValue;
            }
            try
            {
                // Int32.Parse also throws on overflow, so "99999999999" is ranked as
                // Int32.MaxValue.
                return Int32.Parse(s);
            }
            catch
            {
                return Int32.MaxValue;
            }
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            if (!(x is RenameItem) || !(y is RenameItem))
            {
                throw new ArgumentException("parameters type must be RenameItem");
            }
            RenameItem ri1 = (RenameItem)x;
            RenameItem ri2 = (RenameItem)y;

            foreach (SortFieldInfo sfi in mSfil)
            {
                int ret = CompareByHeader(sfi.Header, ri1, ri2);
                if (sfi.SortDesc)
                {
                    ret = -ret;
                }

                if (ret != 0)
                {
                    return ret;
                }
            }

            // The Counter difference breaks full ties so the result never depends on how the sort
            // algorithm meets equal items.
            return ri1.Counter - ri2.Counter;
        }

        #endregion

    }
}
