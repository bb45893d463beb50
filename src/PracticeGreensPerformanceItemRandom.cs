/*
 * Fills one performance entry for a randomizer-range practice-greens summary. FillData writes the
 * target name, the converted distance range and the totals. It also turns on the field's icon and
 * adds one row per shot, cloned from a template next to it. The cloned rows are tracked so
 * DestroyItem can remove them together with the entry itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PracticeGreensPerformanceItemRandom : MonoBehaviour, IPerformaceItem
{
    [SerializeField] private Text TargetLabel;
    [SerializeField] private Text RandomDistanceLabel;
    [SerializeField] private Text ShotsLabel;
    [SerializeField] private Text HitsLabel;
    [SerializeField] private Text MissesLabel;
    [SerializeField] private Text AccuracyLabel;
    [SerializeField] private GameObject _shotItemPrefab;
    [SerializeField] private GameObject[] PGTargetIcons;
    private readonly List<GameObject> _shotItems = new List<GameObject>();

    public void FillData(PerformanceData perfomanceData)
    {
        TargetLabel.SetLocalizedTextFormat("Practice_Target", LocalizationManager.GetLocalizedString(perfomanceData.FieldType.ToString()));
        // Both ends are converted to display units and rounded, giving text such as "100 - 150".
        RandomDistanceLabel.text = string.Format("{0} - {1}", Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.MinDistance)), Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.MaxDistance)));

        var fieldType = perfomanceData.FieldType;
        SetCorrectImage(fieldType, perfomanceData.GameType);

        ShotsLabel.text = string.Format("{0}", perfomanceData.Shots.Count);
        HitsLabel.text = string.Format("{0}", perfomanceData.Hits);
        MissesLabel.text = string.Format("{0}", perfomanceData.Misses);
        // Accuracy is a 0 to 1 ratio shown as a rounded percent, so 0.756 becomes 76.
        AccuracyLabel.text = string.Format("{0}", Mathf.RoundToInt(perfomanceData.Accuracy * 100f));

        for (var i = 0; i < perfomanceData.Shots.Count; i++)
        {
            // Each row is a copy of the template under the template's own parent and is activated
            // after filling.
            var shotItem = Instantiate(_shotItemPrefab, _shotItemPrefab.transform.parent);
            var itemRandom = shotItem.GetComponent<PracticeGreensPerformanceShotItem>();
            itemRandom.ShotNumber.text = (i + 1).ToString();
            itemRandom.ClubName.text = Club.GetLocalizedClubName(perfomanceData.Shots[i].ClubName);
            itemRandom.Distance.text = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.Shots[i].TargetDistance)).ToString();
            // Any result other than Miss shows the Hit text.
            itemRandom.HitMiss.SetLocalizedText(perfomanceData.Shots[i].ChallengeScoreDetail == (int) PracticeShotResult.Miss ? "PracticeGreens_Miss" : "PracticeGreens_Hit");
            shotItem.SetActive(true);

            _shotItems.Add(shotItem);
        }
    }

    /// <summary>
    /// The field index picks the icon, and an index past the icon array throws. This only turns the
    /// chosen icon on and does not turn others off.
    /// </summary>
    private void SetCorrectImage(PracticeAreaFieldType fieldType, PracticeAreaGameType gameType)
    {
        var currentField = fieldType.ToIndex();
        if (currentField > PGTargetIcons.Length - 1)
            throw new System.Exception("Index of field is higher than count in field images");
        PGTargetIcons[currentField].SetActive(true);
    }

    /// <summary>
    /// The rows are destroyed first, since they live under the template's parent rather than under
    /// this object.
    /// </summary>
    public void DestroyItem()
    {
        foreach (var shotItem in _shotItems)
        {
            Destroy(shotItem);
        }

        Destroy(gameObject);
    }
}
