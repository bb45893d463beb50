/// <summary>
/// Holds the current Data.Activity in one settable property, with no logic.
/// </summary>
public class ActivityModel
{
    public Data.Activity Activity { get; set; }
}
