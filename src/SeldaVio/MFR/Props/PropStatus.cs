/*
 * Wraps one property of one property group and caches what the list needs: the original and
 * preview values, their display text, any error, and whether the value changed. Values come from
 * the group's GetInitialValue for the original side and GetValue for the preview side, unless a
 * forced value is set for that side. PreviewStart resets the per-preview state and writes a forced
 * original value into the group, and PreviewEnd writes a forced preview value. The first exception
 * seen is stored and returned by every later read until the next PreviewStart clears it.
 */
using System;
using SeldaVio.MFR.Items;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// This class is used to hold a single property with it's current and modified values.
    /// </summary>
    public class PropStatus : IPropStatus
    {
        private PropertyGroup mPg;
        private string mPgid, mPid;

        // access below should go via property only
        private bool mCheckedChange;
        private bool mIsSet;
        private bool mIsChanged;
        private Exception mException;
        /// <summary>
        /// Display cache for the preview side, filled lazily by GetCachedPropDisplay and cleared in
        /// PreviewStart.
        /// </summary>
        private PropDisplay mCurDisplay;
        /// <summary>
        /// Display cache for the original side; cleared when ForcedOrgValue is set, because the
        /// original text then changes.
        /// </summary>
        private PropDisplay mOrgDisplay;
        private Object mForcedOrgValue;
        private Object mForcedCurValue;

        public PropStatus(PropertyGroup pg, string pgid, string pid)
        {
            this.mPg = pg;
            mPid = pid;
            mPgid = pgid;

            mOrgDisplay = null;
            mCurDisplay = null;
            mForcedOrgValue = null;
            mForcedCurValue = null;

            mIsSet = false;
            mCheckedChange = false;
            mException = null;
            mIsChanged = false;
        }

        #region Public properties

        public Prop Prop
        {
            get { return new Prop(mPgid, mPid); }
        }

        #endregion

        #region Public methods (access to the property)

        public object GetValue(bool Preview)
        {
            // Throws the stored or newly caught exception instead of returning it.
            object val = GetValueOrException(Preview, false);
            if (val is Exception)
            {
                throw (Exception)val;
            }
            return val;
        }

        public object GetValueOrException(bool Preview, bool IgnoreForcedValues)
        {
            // Order of lookup is stored error, then the forced value for the requested side, then
            // the group. IgnoreForcedValues skips the forced values but never a stored error.
            if (this.IsError)
            {
                return mException;
            }

            if (!IgnoreForcedValues && Preview && mForcedCurValue != null)
            {
                return mForcedCurValue;
            }

            if (!IgnoreForcedValues && !Preview && mForcedOrgValue != null)
            {
                return mForcedOrgValue;
            }

            try
            {
                object val;
                if (Preview)
                {
                    val = mPg.GetValue(mPid);
                }
                else
                {
                    val = mPg.GetInitialValue(mPid);
                }
                // A group may hand back an exception as its value rather than throw; both ways end
                // in mException, so IsError turns true and later reads return it.
                if (val is Exception)
                {
                    mException = (Exception)val;
                }
                return val;
            }
            catch (Exception ex)
            {
                mException = ex;
                return mException;
            }
        }

        /// <summary>
        /// The preview cache lasts until PreviewStart, the original cache until ForcedOrgValue
        /// changes.
        /// </summary>
        public PropDisplay GetCachedPropDisplay(bool Preview)
        {
            if (Preview)
            {
                if (mCurDisplay == null)
                {
                    mCurDisplay = GetDisplayText(Preview);
                }
                return mCurDisplay;
            }
            else
            {
                if (mOrgDisplay == null)
                {
                    mOrgDisplay = GetDisplayText(Preview);
                }
                return mOrgDisplay;
            }
        }

        public PropDisplay GetDisplayText(bool Preview)
        {
            object val = GetValueOrException(Preview, false);
            return GetDisplayText(val);
        }

        public PropDisplay GetDisplayText(object Value)
        {
            if (Value is Exception)
            {
                return new PropDisplay((Exception)Value);
            }
            try
            {
                string txt = mPg.GetValueDisplayText(Value, mPid);
                const int cMAX_LEN = 200;
                // Text longer than 200 characters is cut to its first 200, so a 250-character
                // value shows as 200 characters.
                if (txt.Length > cMAX_LEN)
                {
                    txt = txt.Substring(0, cMAX_LEN);
                }
                return new PropDisplay(txt);
            }
            catch (Exception ex)
            {
                // A formatting failure gives an error display but, unlike a value error, is not
                // stored in mException.
                return new PropDisplay(ex);
            }

        }

        public void SetValue(Object Value)
        {
            // Once in error, writes are dropped and IsSet stays false.
            if (IsError)
            {
                return;
            }
            this.mIsSet = true;
            mPg.SetValue(mPid, Value);
        }

        public bool IsSet { get { return this.mIsSet; } }

        public bool IsChanged
        {
            get
            {
                // The group is asked only once per preview; if the call throws, mIsChanged keeps
                // its earlier value (false after PreviewStart) and that is cached.
                if (!mCheckedChange)
                {
                    try
                    {
                        mIsChanged = mPg.IsValueChanged(mPid);
                    }
                    catch { }
                }
                mCheckedChange = true;
                return mIsChanged;
            }
        }

        public bool IsError { get { return mException != null; } }

        public Exception Error { get { return mException; } }

        public object ForcedCurValue
        {
            get { return mForcedCurValue; }
            set { mForcedCurValue = value; }
        }

        public object ForcedOrgValue
        {
            get
            {
                return mForcedOrgValue;
            }
            set
            {
                mForcedOrgValue = value;
                mOrgDisplay = null;
            }
        }

        public bool IsForced(bool Preview)
        {
            // A null forced value means not forced, so null itself can never be forced.
            return (Preview && this.ForcedCurValue != null) || (!Preview && this.ForcedOrgValue != null);
        }

        public void ForceValue(bool Preview, object Value)
        {
            if (Preview)
            {
                this.ForcedCurValue = Value;
            }
            else
            {
                this.ForcedOrgValue = Value;
            }
        }

        #endregion

        public void PreviewStart()
        {
            mIsSet = false;
            mCurDisplay = null;
            // mException is cleared before SetValue runs, since SetValue does nothing while
            // IsError is true; the forced original value then sets IsSet to true again.
            mException = null;
            mIsChanged = false;
            mCheckedChange = false;
            if (mForcedOrgValue != null)
            {
                try
                {
                    this.SetValue(mForcedOrgValue);
                }
                catch (Exception ex)
                {
                    // Any failure while writing the forced value reaches the caller as a
                    // ForcedValueException wrapping the group's exception.
                    throw new ForcedValueException("Failed to force value", ex);
                }
            }
        }

        public void PreviewEnd()
        {
            // After the preview, the forced preview value is written into the group; failures are
            // wrapped the same way as in PreviewStart.
            if (mForcedCurValue != null)
            {
                try
                {
                    this.SetValue(mForcedCurValue);
                }
                catch (Exception ex)
                {
                    throw new ForcedValueException("Failed to force value", ex);
                }
            }
        }

    }
}
