/*
 * A toggle carrying a difficulty number that re-raises its value changes as a parameterless event.
 */
using System;
using UnityEngine.UI;

public class CustomDifficultyToggle : Toggle
{
	public int Difficulty;

	public event Action OnToggleValueChangedEvent;

	protected override void Start()
	{
		base.Start();
		base.onValueChanged.AddListener(OnToggleValueChanged);
	}

	private void OnToggleValueChanged(bool isOn)
	{
		OnToggleValueChangedEvent?.Invoke();
	}
}
