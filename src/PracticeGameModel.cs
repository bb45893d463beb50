/*
 * Holds display flags and shot dispersion data for practice mode.
 */
using System.Collections.Generic;

public class PracticeGameModel
{
    private readonly List<ShotsDispersionData> _dispersionData;

    public bool IsHitResultDisplayed { get; set; }
    public bool IsDispersionEllipseDrawed { get; set; }

    /// <summary>
    /// Returns the one list created in the constructor, so callers change it in place.
    /// </summary>
    public List<ShotsDispersionData> DispersionData
    {
        get { return _dispersionData; }
    }

    public PracticeGameModel()
    {
        _dispersionData = new List<ShotsDispersionData>();
    }
}
