/*
 * Holds one grouping of shot data: the club, swing type, swatch colour and an optional event
 * player name, plus a flight list and a dispersion object created once for each instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

public class SessionDataSort
{
    public ClubInfo clubInfo;
    public SwingTypes swingType;
    
    public readonly HistoryDispersionData HistoryDispersionData = new HistoryDispersionData();
    public List<TFlightData> dataListTFlightData = new List<TFlightData>();

    public Color32 swatchColor;
    public string eventPlayer;

    public SessionDataSort(ClubInfo clubInfo, Color32 shotColor, SwingTypes swingType, string eventPlayer = "")
    {
        this.clubInfo = clubInfo;
        this.swatchColor = shotColor;
        this.swingType = swingType;
        this.eventPlayer = eventPlayer;
    }
}
