using System;
using SeldaVio.MFR.Apply;
using SeldaVio.MFR.Items;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// The values of one property group for one rename item: the initial values read from the
    /// item, and the current (preview) values that the filters set and Apply writes.
    /// </summary>
    public abstract class PropertyGroup
    {
        private RenameItem mRenameItem;

        /// <summary>
        /// The item this group belongs to; set by Init.
        /// </summary>
        protected RenameItem RenameItem
        {
            get { return mRenameItem; }
        }

        public void Init(RenameItem RenameItem)
        {
            mRenameItem = RenameItem;
            onInit();
        }

        protected abstract void onInit();

        /// <summary>
        /// Resets the current values to the initial ones.
        /// </summary>
        public abstract void OnPreviewStarted();

        public abstract object GetInitialValue(string PropertyKey);

        public abstract object GetValue(string PropertyKey);

        public abstract void SetValue(string PropertyKey, object Value);

        /// <summary>
        /// Writes the changed values to the item.
        /// </summary>
        public abstract void Apply();

        public virtual bool IsValueChanged(string PropertyKey, object OldValue, object NewValue)
        {
            return !object.Equals(OldValue, NewValue);
        }

        public virtual bool IsValueChanged(string PropertyKey)
        {
            return IsValueChanged(PropertyKey, GetInitialValue(PropertyKey), GetValue(PropertyKey));
        }

        /// <summary>
        /// Null gives an empty text.
        /// </summary>
        public virtual string GetValueDisplayText(object Value, string PropertyKey)
        {
            return Value == null ? string.Empty : Value.ToString();
        }

        /// <summary>
        /// Checks the final preview values.
        /// </summary>
        public virtual FilterError OnPreviewEnd()
        {
            return FilterError.None;
        }

        /// <summary>
        /// A batch command doing what Apply does, or null for none.
        /// </summary>
        public virtual string GenerateBatchApplyCommand()
        {
            return null;
        }
    }
}
