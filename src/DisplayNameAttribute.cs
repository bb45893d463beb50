using System;

/// <summary>
/// For alternative descriptive text for classes
/// How To Use:
///  [DisplayName("Standard Enemy")] class Enemy : Unit, IMakeDamage{}
/// </summary>
public class DisplayNameAttribute : Attribute
{
    /// <summary>
    /// Free text read by whoever inspects the attribute; the constructor stores it unchanged, so a
    /// null argument stays null.
    /// </summary>
    public string Text;

    /// <summary>
    /// Constructor for the attributes
    /// </summary>
    /// <param name="text"> the text to display</param>
    public DisplayNameAttribute(string text)
    {
        this.Text = text;
    }
}
