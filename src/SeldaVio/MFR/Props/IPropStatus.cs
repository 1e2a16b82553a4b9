using System;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// Access to one property of one item, original or preview value.
    /// </summary>
    public interface IPropStatus
    {
        object GetValue(bool Preview);

        void SetValue(object Value);
    }
}
