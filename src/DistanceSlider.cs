/*
 * Drives a distance slider whose range and default follow the logged-in user's metric setting,
 * labels the rounded value and raises an integer event, in yards when metric is on. Start wires
 * the slider and two hold buttons, sets the range, then applies the default 155 unless a settings
 * value was assigned first. Each press steps one unit, and holding repeats from Update.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DistanceSlider : Slider
{
	private Vector2 _minMaxDistance;

	/// <summary>
	/// Start, min and max are in the non-metric unit; metric users get them through
	/// ConvertToMeters.
	/// </summary>
	private const int StartDistanceValue = 155;
	private const int MinDistanceValue = 10;
	private const int MaxDistanceValue = 300;

	[SerializeField] private Text _distanceTxt;
	[SerializeField] private EventTrigger _decreaseEventTrigger;
	[SerializeField] private EventTrigger _increaseEventTrigger;

	public int CurrentDistance => _currentDistance;

	public event Action<int> OnDistanceChangedEvent;

	/// <summary>
	/// Looked up on this GameObject; when it is missing, Start skips all wiring and initialisation.
	/// </summary>
	private DistanceSlider _distSlider;

	private int _currentDistance;

	private bool _decreaseBtnPressed;
	private bool _increaseBtnPressed;

	private const float StartChangingDelay = 0.8f;
	private const float ChangingSpeed = 20;
	
	private float _startChangingTime;
	/// <summary>
	/// Repeat accumulator: each time it reaches 1, one step fires and it resets to 0.
	/// </summary>
	private float _value;

	public bool Init => _init;

	private bool _init;
	public bool AssignedDistanceFromSettings;

	protected override void Awake()
	{
		_distSlider = GetComponent<DistanceSlider>();
	}

	protected override void Start()
	{
		base.Start();

		if (_distSlider == null)
		{
			return;
		}

		// The listener is attached before InitDistanceValues, so value changes made there already
		// reach OnDistanceSliderValueChanged.
		_distSlider.onValueChanged.AddListener(OnDistanceSliderValueChanged);

		InitDistanceValues();

		// Entry 0 of each trigger must be pointer-down and entry 1 pointer-up.
		_decreaseEventTrigger.triggers[0].callback.AddListener(OnDecreaseBtnPointerDown);
		_increaseEventTrigger.triggers[0].callback.AddListener(OnIncreaseBtnPointerDown);
		_decreaseEventTrigger.triggers[1].callback.AddListener(OnDecreaseBtnPointerUp);
		_increaseEventTrigger.triggers[1].callback.AddListener(OnIncreaseBtnPointerUp);

		if (!AssignedDistanceFromSettings)
		{
			_distSlider.value = LoginManager.IsUserLoggedIn && LoginManager.CurrentUserData.Settings.IsMetricDistancesEnabled
				? UnitsConverter.Instance.ConvertToMeters(StartDistanceValue)
				: StartDistanceValue;
			// Called directly because the slider raises no change when the value is unchanged, so
			// the label and event would otherwise stay unset.
			OnDistanceSliderValueChanged(_distSlider.value);
		}
	}

	private void InitDistanceValues()
	{
		float minDistance, maxDistance;
		if (LoginManager.IsUserLoggedIn && LoginManager.CurrentUserData.Settings.IsMetricDistancesEnabled)
		{
			minDistance = UnitsConverter.Instance.ConvertToMeters(MinDistanceValue);
			maxDistance = UnitsConverter.Instance.ConvertToMeters(MaxDistanceValue);
		}
		else
		{
			minDistance = MinDistanceValue;
			maxDistance = MaxDistanceValue;
		}

		_distSlider.minValue = minDistance;
		_distSlider.maxValue = maxDistance;
		
		if (LoginManager.IsUserLoggedIn && LoginManager.CurrentUserData.Settings.IsMetricDistancesEnabled)
		{
			_distSlider.value = UnitsConverter.Instance.ConvertToMeters(_distSlider.value);
		}
		else
		{
			_distSlider.value = _distSlider.value;
		}

		_minMaxDistance = new Vector2(minDistance, maxDistance);

		_init = true;
	}

	private void Update()
	{
		if (!_decreaseBtnPressed && !_increaseBtnPressed)
		{
			return;
		}

		// Holding repeats only once 0.8 seconds have passed since pointer-down.
		if (Time.time - _startChangingTime < StartChangingDelay)
		{
			return;
		}

		// At 20 per second _value reaches 1 after 0.05 s, giving about 20 steps a second and never
		// more than one per frame.
		_value += Time.deltaTime * ChangingSpeed;
		if (_value >= 1)
		{
			_value = 0;
			if (_decreaseBtnPressed)
			{
				OnDecreaseDistanceBtnClicked();
			}

			if (_increaseBtnPressed)
			{
				OnIncreaseDistanceBtnClicked();
			}
		}
	}

	/// <summary>
	/// Applies a saved value with an immediate event and label, and flags it so Start keeps it
	/// instead of the default.
	/// </summary>
	public void AssignDistanceSliderValue(float newVal)
	{
		// in case if called before this.Start
		if (_distSlider == null)
		{
			_distSlider = GetComponent<DistanceSlider>();
		}

		_distSlider.value = newVal;
		OnDistanceSliderValueChanged(_distSlider.value);

		AssignedDistanceFromSettings = true;
	}

	private void UpdateDistanceLabel()
	{
		_distanceTxt.text = _currentDistance.ToString();
	}

	public void OnDistanceSliderValueChanged(float newVal)
	{
		_currentDistance = Mathf.RoundToInt(newVal);
		int convertedValue;

		if (LoginManager.IsUserLoggedIn && LoginManager.CurrentUserData.Settings.IsMetricDistancesEnabled)
		{
			// The label keeps the rounded displayed value, while listeners get yards truncated by
			// the cast, e.g. if ConvertToYards returns 55.9 the event gets 55.
			convertedValue = (int)UnitsConverter.Instance.ConvertToYards(newVal);
		}
		else
		{
			convertedValue = Mathf.RoundToInt(newVal);
		}

		OnDistanceChangedEvent?.Invoke(convertedValue);

		UpdateDistanceLabel();
	}

	private void OnIncreaseDistanceBtnClicked()
	{
		var newVal = _distSlider.value + 1;
		// Each step moves one displayed unit, clamped to the range; the slider's own change event
		// then notifies listeners.
		_distSlider.value = Mathf.Clamp(newVal, _minMaxDistance.x * 1f, _minMaxDistance.y * 1f);
	}

	private void OnDecreaseDistanceBtnClicked()
	{
		var newVal = _distSlider.value - 1;
		_distSlider.value = Mathf.Clamp(newVal, _minMaxDistance.x * 1f, _minMaxDistance.y * 1f);
	}

	private void OnIncreaseBtnPointerUp(BaseEventData arg0)
	{
		_increaseBtnPressed = false;
	}

	private void OnDecreaseBtnPointerUp(BaseEventData arg0)
	{
		_decreaseBtnPressed = false;
	}

	private void OnIncreaseBtnPointerDown(BaseEventData arg0)
	{
		_increaseBtnPressed = true;
		OnIncreaseDistanceBtnClicked();
		// Starts the repeat delay measured in Update.
		_startChangingTime = Time.time;
	}

	private void OnDecreaseBtnPointerDown(BaseEventData arg0)
	{
		_decreaseBtnPressed = true;
		OnDecreaseDistanceBtnClicked();
		_startChangingTime = Time.time;
	}
}
