using System;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// Describes one property of a property group.
    /// </summary>
    public class PropInfo
    {
        public string Key;
        public string Name;
        public string DisplayCategory;
        public int DefaultColWidth;
        /// <summary>
        /// Whether a change of this property is written to the undo log.
        /// </summary>
        public bool LogEnabled;
        /// <summary>
        /// Whether text values sort as numbers.
        /// </summary>
        public bool UseNumericSort;

        public PropInfo(string Key, string Name, string DisplayCategory, int DefaultColWidth, bool LogEnabled, bool UseNumericSort)
        {
            this.Key = Key;
            this.Name = Name;
            this.DisplayCategory = DisplayCategory;
            this.DefaultColWidth = DefaultColWidth;
            this.LogEnabled = LogEnabled;
            this.UseNumericSort = UseNumericSort;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
