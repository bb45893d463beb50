using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One shot's flight data: the launch monitor's numbers (distances in yards, speeds in mph, angles
/// in degrees, spin in rpm), the club and player it belongs to, its landing and resting positions in
/// yards (x sideways, y downrange) and its trajectory in world metres.
/// </summary>
public class TFlightData
{
    /// <summary>
    /// Id of the stored shot (Data.Shot.Id); shots of a guest get a session-local id.
    /// </summary>
    public int esnShotId;

    public float carry;
    public float roll;
    public float offline;
    public float side;
    public float sideSpin;
    public float backSpin;
    public float totalSpin;
    public float spinAxis;
    public float totalSpeedMPH;
    public float clubSpeed;
    public float clubSpeedConfidence;
    public float launchAngle;
    public float horizontalAngle;
    public float descentAngle;
    public float maxHeight;
    public float travelTime;
    public float targetDistance;
    public float attackAngle;
    public float dynamicLoft;
    public float faceAngle;
    public float swingPath;
    public float smashFactor;

    /// <summary>
    /// A SwingTypes value.
    /// </summary>
    public int swingLength;

    public float carryPosX;
    public float carryPosY;
    public float totalPosX;
    public float totalPosY;

    /// <summary>
    /// The GrassModel.GrassType the ball landed on.
    /// </summary>
    public int courseConditionId;
    public DateTime dateOfHit;
    public string weatherDataJson;
    public string eventPlayer;
    public string eventPlayerEmail;

    public float? clubHeadSpeed3p;
    public float? attackAngle3p;
    public float? dynamicLoft3p;
    public float? swingPath3p;
    public float? faceToPath3p;
    public string remoteId3p;
    public string partnerId3p;

    public ClubInfo ClubInfo;
    public bool isLefty;
    public Color32 flightColor;

    public List<TFlightPoint> trajectory;
    public TFlightPoint carryPoint;
    public Transform ballTransform;

    /// <summary>
    /// True for a shot that was flown in this session, so it can be replayed.
    /// </summary>
    public bool isValid;
    public bool IsClubDataComplete;
    public bool IsFlightDataComplete;

    public IList<TFlightPoint> GetFlightData()
    {
        return trajectory;
    }

    /// <summary>
    /// Replaces the list with a new one ordered by shot id; the list passed in is left as it was.
    /// </summary>
    public static void SortTFlightDataListByESN(ref List<TFlightData> flightDataList)
    {
        flightDataList = flightDataList.OrderBy(flight => flight.esnShotId).ToList();
    }
}
