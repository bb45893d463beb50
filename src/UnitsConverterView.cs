/*
 * Keeps sets of UI labels showing localized text that includes the current short distance-unit
 * name, refreshing them whenever units or language change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UnitsConvertTemplate
{
	public string TemplateLocKey;

	public Text[] Labels;
}

public class UnitsConverterView : MonoBehaviour
{
	[SerializeField]
	private UnitsConvertTemplate[] _templateList;

	private void Awake()
	{
		UnitsConverter.Instance.OnUnitsChanged += OnUnitsChanged;
		LocalizationManager.OnLocalizationChanged += OnUnitsChanged;
		// Run once right away so labels are filled before either event fires.
		OnUnitsChanged();
	}

	private void OnDestroy()
	{
		// Unsubscribing stops the singleton and static event from calling this destroyed view.
		UnitsConverter.Instance.OnUnitsChanged -= OnUnitsChanged;
		LocalizationManager.OnLocalizationChanged -= OnUnitsChanged;
	}

	private void OnUnitsChanged()
	{
		for (int i = 0; i < _templateList.Length; i++)
		{
			for (int j = 0; j < _templateList[i].Labels.Length; j++)
			{
				_templateList[i].Labels[j].SetLocalizedTextFormat(_templateList[i].TemplateLocKey, UnitsConverter.CurrentDistanceUnitsShort);
			}
		}
	}
}
