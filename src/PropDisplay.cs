using System;

/// <summary>
/// This class is returned from property group to represent the text of the property in the list.
/// The only reason I had to add this class is because I have to show something when the property
/// has an error.
/// </summary>
public class PropDisplay
{
    /// <summary>
    /// Display text for the cell; "Error" when built from an exception.
    /// </summary>
    public string Text;
    /// <summary>
    /// Non-null only when the value could not be read or formatted; IsError depends on this.
    /// </summary>
    public Exception Exception;

    /// <summary>
    /// Lets the object be put straight into a list cell or combo and show its text.
    /// </summary>
    public override string ToString()
    {
        return Text;
    }

    public PropDisplay(string Text)
    {
        this.Text = Text;
    }

    /// <summary>
    /// Used when reading or formatting the value failed; the exception is kept so callers can show
    /// the details.
    /// </summary>
    public PropDisplay(Exception Ex)
    {
        this.Exception = Ex;
        this.Text = "Error";
    }

    public bool IsError
    {
        get { return Exception != null; }
    }

}
