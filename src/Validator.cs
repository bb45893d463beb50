using System.Text.RegularExpressions;

/// <summary>
/// Checks of what the player types into forms.
/// </summary>
public static class Validator
{
    // Something, one "@", something, a dot, something; no spaces.
    private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static bool EmailIsValid(string email)
    {
        return email != null && Email.IsMatch(email);
    }

    /// <summary>
    /// A name (of an event or a player) must have something besides spaces.
    /// </summary>
    public static bool IsNameValid(string name)
    {
        return !string.IsNullOrWhiteSpace(name);
    }
}
