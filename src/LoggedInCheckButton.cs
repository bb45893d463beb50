/*
 * Lets a button's configured action run only for a logged-in user. Otherwise it asks UIData's
 * upgrade-required window to show the "Practice_Warning" key with this button's message key and
 * 3f.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class LoggedInCheckButton : MonoBehaviour
{
    [SerializeField] private UnityEvent _clickEvent;
    [SerializeField] private string _messageKey = "ClubManagement_MustLogin";

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        // The listener is added once in Awake. No matching removal appears.
        _button.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        if (!LoginManager.IsUserLoggedIn)
        {
            MonoSingleton<UIData>.Singleton.UpgradeRequiredWindowData.Show(gameObject, "Practice_Warning", _messageKey, 3f);
			
            return;
        }

        // Reached only when LoginManager reports a logged-in user.
        _clickEvent.Invoke();
    }
}
