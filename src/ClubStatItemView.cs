/*
 * Row in the bag statistics list showing one club's icon, colour, name, brand and model, plus its
 * average carry and total distance. Init fills the static fields immediately, shows "---" as a
 * placeholder and starts a background load. The load averages the user's recorded shots for that
 * club and then writes the converted distances into the labels. Show and Hide drive a "Show"
 * animator parameter.
 */
using System;
using System.Threading.Tasks;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class ClubStatItemView : MonoBehaviour {
    [SerializeField] private Image _clubColor;
    [SerializeField] private Image _driverImage;
    [SerializeField] private Image _hybridImage;
    [SerializeField] private Image _ironImage;
    [SerializeField] private Image _putterImage;
    [SerializeField] private Text _clubName;
    [SerializeField] private Text _clubModel;
    [SerializeField] private Text _carry;
    [SerializeField] private Text _total;
    [SerializeField] private Animator _animator;

    private ClubStat _clubStat;

    public void Init(UserClub clubData) {
        SetActiveClubIcon(clubData.ClubType);
        _clubColor.color = Club.GetClubColorByType(clubData.ClubType);
        _clubName.text = clubData.ClubName;
        _clubModel.text = $"{clubData.Brand} {clubData.Model}";
        // These placeholders remain visible until the background averages arrive.
        _carry.text = _total.text = "---";
        StartLoadingStats(clubData);
    }

    public void Show() {
        // The parameter is only set while the animator's GameObject is active in the hierarchy.
        // Otherwise the call does nothing.
        if (_animator.gameObject.activeInHierarchy) {
            _animator.SetBool("Show", true);
        }
    }

    public void Hide() {
        if (_animator.gameObject.activeInHierarchy) {
            _animator.SetBool("Show", false);
        }
    }

    /// <summary>
    /// The database query runs on a thread-pool task. In Unity the continuation after await resumes
    /// on the main thread, where the Text labels are written.
    /// </summary>
    private async void StartLoadingStats(UserClub club) {
        await Task.Run(() => GetUserClubStats(club));

        // The stored averages pass through UnitsConverter and are formatted with no decimals. For
        // example, 160.4 is shown as "160" followed by the short unit name.
        _carry.text = $"{UnitsConverter.Instance.GetDistance(_clubStat.AvgCarry):F0} {UnitsConverter.CurrentDistanceUnitsShort}";
        _total.text = $"{UnitsConverter.Instance.GetDistance(_clubStat.AvgTotal):F0} {UnitsConverter.CurrentDistanceUnitsShort}";
    }

    private void GetUserClubStats(UserClub club) {
        var shots = DatabaseManager.GetUserClubShots(LoginManager.CurrentUserData.DalviRelId, club.ClubInfo);

        // With no shots, both averages are left at zero, so the labels show 0 rather than "---".
        if (shots.Count == 0) {
            _clubStat = new ClubStat();
            return;
        }
        
        float avgCarry = 0f;
        float avgTotal = 0f;

        foreach (var shot in shots) {
            avgCarry += shot.CarryDistance;
            avgTotal += shot.TotalDistance;
        }

        // Example: carries of 150 and 170 give an AvgCarry of 160.
        _clubStat = new ClubStat {
            AvgCarry = avgCarry / shots.Count,
            AvgTotal = avgTotal / shots.Count
        };
    }

    private void SetActiveClubIcon(string clubType) {
        HideAllImages();

        switch (clubType) {
            case "Wood":
            case "Driver":
            case "Undefined":
                _driverImage.gameObject.SetActive(true);
                break;
            case "Hybrid":
                _hybridImage.gameObject.SetActive(true);
                break;
            case "Iron":
            case "Wedge":
            case "Sand Wedge":
                _ironImage.gameObject.SetActive(true);
                break;
            case "Putter":
                _putterImage.gameObject.SetActive(true);
                break;
        }
    }

    private void HideAllImages() {
        _driverImage.gameObject.SetActive(false);
        _hybridImage.gameObject.SetActive(false);
        _ironImage.gameObject.SetActive(false);
        _putterImage.gameObject.SetActive(false);
    }

    private struct ClubStat {
        public float AvgCarry;
        public float AvgTotal;
    }
}
