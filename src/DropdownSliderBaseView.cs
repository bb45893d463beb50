/*
 * A screen whose Show and Hide just activate or deactivate its game object.
 */
using UnityEngine;

public class DropdownSliderBaseView : UIScreen
{
    public override void Show()
    {
        gameObject.SetActive(true);
    }
	
    public override void Hide()
    {
        gameObject.SetActive(false);
    }
}
