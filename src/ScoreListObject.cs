using System;
using Newtonsoft.Json;


/// <summary>
/// Entry of a score list
/// </summary>
public class ScoreListObject
{
    /// <summary>
    /// The activity id comes from CGameSession.ActivityComposite_Id, as the trailing comment says.
    /// </summary>
    public int esnActivityId; // Activity Composite Id: CGameSession.ActivityComposite_Id
    public DateTime date; // date and time 
    public float highScore; // points earned
    public float distanceToPin; // inches from pin
    public bool scoreRecorded;  // if score is recorded, then this is true
}
