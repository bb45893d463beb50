/*
 * Places a target marker on a vertical panel: the marker's height and size scale with distance,
 * and the panel's full height stands for 350 distance units. Every public call first hides all
 * markers, so at most one is visible.
 */
using UnityEngine;

public class OfflinePanelTargetView : MonoBehaviour
{
    private const float MaxDistance = 350f;
    [SerializeField]
    private RectTransform _panelArea = null;
    [SerializeField]
    private RectTransform[] _targetSprites = null;

    public void CreateSATarget(int circleDiameter, float yardsDistance)
    {
        HideAll();
        // Scales the circle diameter by 1.275 and shows it in the Easy1 marker slot.
        var size = new Vector3(circleDiameter, circleDiameter) * 1.275f;
        CreateTargetSprite(PracticeAreaFieldType.Easy1, yardsDistance, size);
    }

    public void CreateTarget(PracticeAreaFieldType greenField, float yardsDistance)
    {
        HideAll();
        var size = PracticeGreensController.GetFieldSize(greenField) * 1.1f;
        CreateTargetSprite(greenField, yardsDistance, size);
    }

    public void RemoveTarget()
    {
        HideAll();
    }

    private void CreateTargetSprite(PracticeAreaFieldType greenField, float yardsDistance, Vector3 size)
    {
        // Example: a 700-high panel gives 2 per unit, so a converted distance of 100 puts the
        // marker at y = 200.
        var multiplier = _panelArea.rect.height / MaxDistance;
        var targetRt = _targetSprites[greenField.ToIndex()];
        // The distance is converted to display units and rounded to a whole number before it is
        // scaled.
        targetRt.anchoredPosition = new Vector2(0, Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(yardsDistance)) * multiplier);
        targetRt.sizeDelta = new Vector2(size.x * multiplier, size.y * multiplier);
        targetRt.gameObject.SetActive(true);
    }

    private void HideAll()
    {
        foreach (var rt in _targetSprites)
        {
            rt.gameObject.SetActive(false);
        }
    }
}
