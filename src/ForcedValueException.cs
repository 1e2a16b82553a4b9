using System;

/// <summary>
/// This special exception is used to indicate problems when setting the forced modifed value.
/// The forced value is passed to the property group when StartPreview() is called.
/// </summary>
public class ForcedValueException : Exception
{

    /// <summary>
    /// Raised by PropStatus.PreviewStart and PreviewEnd when applying a forced value throws; the
    /// original exception is kept as the inner exception.
    /// </summary>
    public ForcedValueException(string Message, Exception ex)
        : base(Message, ex)
    {
    }

}
