/*
 * Holds a property's display text or a caught exception, which shows as "[Error]"; ToString
 * returns the text.
 */
using System;

public class PropertyDisplay
{
    public String Text = null;
    public Exception Exception = null;
    public PropertyDisplay(String Text)
    {
        this.Text = Text;
    }
    public PropertyDisplay(Exception Ex)
    {
        this.Exception = Ex;
        this.Text = "[Error]";
    }

    // returns default view
    public override String ToString()
    {
        return Text;
    }

    public bool IsError
    {
        // Tests the Exception field, not Text, so the string "[Error]" alone does not count as an
        // error.
        get { return (Exception != null); }
    }
}
