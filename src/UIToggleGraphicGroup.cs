/*
 * Fades a set of graphics in when a toggle turns on and out when it turns off. Start records each
 * graphic's color as its visible color, subscribes to the toggle, then applies the toggle's
 * current state once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleGraphicGroup : MonoBehaviour
{
    public Toggle Toggle;
    public Graphic[] ToggleTargets;

    public float TransitionTime = 0.5f;
    private Color[] StartColors;

    // Use this for initialization
    public void Start()
    {
        Toggle.onValueChanged.AddListener(OnToggleChanged);

        StartColors = new Color[ToggleTargets.Length];

        for (var i = 0; i < ToggleTargets.Length; i++) {
            // Retrieve target colors
            StartColors[i] = ToggleTargets[i].color; 
        }

        OnToggleChanged(Toggle.isOn);
    }

    private void OnToggleChanged(bool value) {
        StartCoroutine(SmoothColorLerp(value));
    }

    private System.Collections.IEnumerator SmoothColorLerp(bool value)
    {
        
        float t = 0;

        // t grows by deltaTime/TransitionTime, so 0.5 seconds at 60 frames per second takes about
        // 30 frames; Color.Lerp clamps t, so an overshoot past 1 still lands on the exact end
        // color.
        while (t < 1) {
            t += Time.deltaTime / TransitionTime;

            for(var i = 0; i < ToggleTargets.Length; i++) {
                if (value) 
                    ToggleTargets[i].color = Color.Lerp(Color.clear, StartColors[i], t);
                else
                    ToggleTargets[i].color = Color.Lerp(StartColors[i], Color.clear, t);
            }

            yield return null;
        }
    }
}
