/*
 * Loads the long-drive markup prefab, rescales it and moves it along z whenever the distance units
 * change, and shows only the markup for the chosen difficulty.
 */
using UnityEngine;

public class LongDriveMarkupView : MonoBehaviour
{
    private const string PrefabPath = "LongDrive/LongDriveMarkups";
    [SerializeField]
    private GameObject _50yardsMarkup;
    [SerializeField]
    private GameObject _75yardsMarkup;
    [SerializeField]
    private GameObject _100yardsMarkup;

    private const float _originZOffset = 200f;

    public static LongDriveMarkupView Create()
    {
        return Instantiate(Resources.Load<GameObject>(PrefabPath)).GetComponent<LongDriveMarkupView>();
    }

    /// <summary>
    /// Subscribes to unit changes and applies the current units at once, so the view is correct
    /// from its first frame.
    /// </summary>
    void Awake()
    {
        UnitsConverter.Instance.OnUnitsChanged += OnUnitsChanged;
        OnUnitsChanged();
    }

    /// <summary>
    /// Unsubscribing stops the converter's event from calling into a destroyed view.
    /// </summary>
    void OnDestroy()
    {
        UnitsConverter.Instance.OnUnitsChanged -= OnUnitsChanged;
    }

    void OnUnitsChanged()
    {
        // 1.09361 is the yards in a metre. With metrics on, scale is 1.09361 and z becomes 200 ×
        // 1.09361 = 218.722; with metrics off, scale is 1 and z is 200. x and y are kept.
        float scalingToYards = UnitsConverter.Instance.IsMetricsEnabled ? 1.09361f : 1; //approximate conversion coefficient
        transform.localScale = new Vector3(scalingToYards, scalingToYards, scalingToYards);
        transform.position = new Vector3(transform.position.x,transform.position.y,_originZOffset * scalingToYards);
    }

    /// <summary>
    /// Exactly one of the three markups is active for each difficulty value.
    /// </summary>
    public void SetMarkup(LongDriveGameType.LONGDRIVE_DIFFICULTY difficulty)
    {
        _50yardsMarkup.SetActive(difficulty == LongDriveGameType.LONGDRIVE_DIFFICULTY.HARD);
        _75yardsMarkup.SetActive(difficulty == LongDriveGameType.LONGDRIVE_DIFFICULTY.MEDIUM);
        _100yardsMarkup.SetActive(difficulty == LongDriveGameType.LONGDRIVE_DIFFICULTY.EASY);
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }
}
