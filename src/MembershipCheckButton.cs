using MelriTix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Guards a control with a membership feature: without access the control is not interactable
/// and a click shows the upgrade notice.
/// </summary>
[RequireComponent(typeof(Selectable))]
public class MembershipCheckButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private STSWMMSFeatureFlagType _feature;

    private Selectable _selectable;

    private void Awake()
    {
        _selectable = GetComponent<Selectable>();
    }

    private void OnEnable()
    {
        _selectable.interactable = CheckAccess();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (!CheckAccess())
        {
            MonoSingleton<UIData>.Singleton.UpgradeRequiredWindowData.Show(gameObject);
        }
    }

    public bool CheckAccess()
    {
        return MembershipManager.GetAccess(_feature);
    }
}
