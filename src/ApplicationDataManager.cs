using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// App data that outlives scene changes: the player's handedness, the tracer colours and the
/// ESNs the master account has used. Each scene re-points it at its club service; the menu has
/// none.
/// </summary>
public class ApplicationDataManager
{
    private readonly Dictionary<int, Material> _tracerMaterials = new Dictionary<int, Material>();
    private ClubService _clubService;
    private List<string> _previousUsedEsns = new List<string>();

    public ApplicationDataManager(CGameManager cGameManager, ClubService clubService)
    {
        Init(cGameManager, clubService);
    }

    public void Init(CGameManager cGameManager, ClubService clubService)
    {
        _clubService = clubService;
    }

    /// <summary>
    /// A logged-in player's own setting; otherwise the one kept for offline use, which
    /// registration also fills.
    /// </summary>
    public bool GetPlayerHandednessIsLefty()
    {
        if (LoginManager.IsUserLoggedIn)
        {
            return LoginManager.CurrentUserData.Settings.IsLefty;
        }
        return PlayerPrefsX.GetBool(KeyConstants.KeyOfflineModeIsLefty);
    }

    public void SetUserHandednessFromRegistration(bool isLefty)
    {
        PlayerPrefsX.SetBool(KeyConstants.KeyOfflineModeIsLefty, isLefty);
    }

    public void SetPreviousUsedESNList(List<string> esns)
    {
        _previousUsedEsns = esns;
    }

    /// <summary>
    /// Gives each shot its club's tracer colour: the game's club colour index where a club
    /// service exists, otherwise the order in which the clubs first appear in the list.
    /// </summary>
    public void AssignTracerColorsToTFlightData(ref List<TFlightData> flightDataList)
    {
        var clubs = new List<ClubInfo>();
        foreach (var flightData in flightDataList)
        {
            if (!clubs.Contains(flightData.ClubInfo))
            {
                clubs.Add(flightData.ClubInfo);
            }
            int colorIndex = _clubService != null ? _clubService.GetClubColorIndex(flightData.ClubInfo) : clubs.IndexOf(flightData.ClubInfo);
            flightData.flightColor = Club.GetClubColorByIndex(colorIndex);
        }
    }

    /// <summary>
    /// One material per colour index, made on first use.
    /// </summary>
    public Material GetTracerMaterialByIndex(int index)
    {
        if (!_tracerMaterials.TryGetValue(index, out var material))
        {
            material = new Material { name = "Tracer_" + index };
            material.SetColor("_Color", Club.GetClubColorByIndex(index));
            _tracerMaterials[index] = material;
        }
        return material;
    }
}
