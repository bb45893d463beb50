/*
 * Fills one row of the performance summary from a PerformanceData: localized target and club
 * names, the field icon for the mode, a distance cell, shot counts and accuracy as a percent.
 * DestroyItem removes the row's GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PracticeAreaPerformanceItemView : MonoBehaviour, IPerformaceItem
{
    [SerializeField] private Text TargetLabel = default;
    [SerializeField] private Text ClubLabel = default;
    [SerializeField] private Text DistanceLabel = default;
    [SerializeField] private Text ShotsLabel = default;
    [SerializeField] private Text HitsLabel = default;
    [SerializeField] private Text MissesLabel = default;
    [SerializeField] private Text AccuracyLabel = default;
    [SerializeField] private RectTransform _distanceHeaderTransform = default;

    [SerializeField] private GameObject _dogTargetIcon;
    [SerializeField] private GameObject[] PGTargetIcons = default;
    [SerializeField] private GameObject[] FairwaysTargetIcons = default;

    public void FillData(PerformanceData perfomanceData)
    {
        // The field type's enum name is used as the localization key.
        TargetLabel.SetLocalizedTextFormat("Practice_Target",
            LocalizationManager.GetLocalizedString(perfomanceData.FieldType.ToString()));

        // Club name comes from the first shot, so Shots must hold at least one entry.
        ClubLabel.SetLocalizedTextFormat("Practice_Club", Club.GetLocalizedClubName(perfomanceData.Shots[0].ClubName));

        var targetGreenField = perfomanceData.FieldType;
        SetCorrectImage(targetGreenField, perfomanceData.GameType);

        // Fairways rows move the distance header 15 units left and show _dogTargetIcon; other rows
        // keep x at 0 and hide it.
        var isFairwayMode = perfomanceData.GameType == PracticeAreaGameType.Fairways;
        _distanceHeaderTransform.anchoredPosition =
            new Vector2(isFairwayMode ? -15 : 0, _distanceHeaderTransform.anchoredPosition.y);

        _dogTargetIcon.SetActive(isFairwayMode);
        
        // For fairways the second field of each difficulty shows a localized N/A; every other case
        // shows MinDistance converted and rounded.
        if (isFairwayMode 
            && (targetGreenField == PracticeAreaFieldType.Easy2
                || targetGreenField == PracticeAreaFieldType.Med2
                || targetGreenField == PracticeAreaFieldType.Hard2))
        {
            DistanceLabel.SetLocalizedText("Practice_NA");
        }
        else
        {
            DistanceLabel.text =
                $"{Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.MinDistance))} {UnitsConverter.CurrentDistanceUnitsShort}";
        }

        ShotsLabel.text = $"{perfomanceData.Shots.Count}";
        HitsLabel.text = $"{perfomanceData.Hits}";
        MissesLabel.text = $"{perfomanceData.Misses}";
        AccuracyLabel.text = $"{Mathf.RoundToInt(perfomanceData.Accuracy * 100)}";
    }

    /// <summary>
    /// The index bound is checked against PGTargetIcons only, and exceeding it throws. Only the
    /// matching icon is activated; the others keep their current state.
    /// </summary>
    private void SetCorrectImage(PracticeAreaFieldType fieldType, PracticeAreaGameType gameType)
    {
        var index = fieldType.ToIndex();

        if(index > PGTargetIcons.Length - 1) throw new Exception("Index of field is higher than count in field images");

        if (gameType == PracticeAreaGameType.PracticeGreens)
        {
            PGTargetIcons[index].SetActive(true);
            return;
        }

        FairwaysTargetIcons[index].SetActive(true);
    }

    public void DestroyItem()
    {
        Destroy(gameObject);
    }
}
