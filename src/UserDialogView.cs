/*
 * Base dialog: Show and Hide toggle the GameObject, and OnClose returns true unless overridden.
 */
using UnityEngine;

public class UserDialogView : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual bool OnClose()
    {
        return true;
    }
}
