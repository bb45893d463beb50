/*
 * A dropdown screen whose Show and Hide activate or deactivate its game object, the same as its
 * base.
 */
using UnityEngine;

public class SkillsAssessmentDropdownView : DropdownSliderBaseView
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
