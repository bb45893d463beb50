/*
 * A membership-check button that acts only when CheckAccess fails. If the security service is
 * connected, it shows an upgrade prompt with a localized header and message; otherwise it falls
 * back to the base click handling. When access is granted, the click does nothing here.
 */
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class PracticeMembershipCheckButton : MembershipCheckButton
{
    private const string HeaderKey = "DeviceConnections_InvalidMembership";
    private const string MessageKey = "DeviceConnections_VisitMembershipPage";

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!CheckAccess())
        {
            if (Security.SecurityWrapperService.Instance.IsConnected)
            {
                //Ask for upgrade on security
                UIData.Singleton.UpgradeRequiredWindowData.Show(gameObject, LocalizationManager.GetLocalizedString(HeaderKey), LocalizationManager.GetLocalizedString(MessageKey), 3f);
            }
            else
            {
                base.OnPointerClick(eventData);
            }
        }
    }
}
