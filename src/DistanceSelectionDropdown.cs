/*
 * Drives a distance picker: a slider holds the value, minus and plus buttons step it by one, and
 * two labels show it rounded to a whole number. Start wires pointer down, up and click entries
 * onto both buttons' EventTriggers, hooks the slider's change event, and picks which dropdown
 * screen the host Button opens. A tap steps once through the click entry, while holding a button
 * sets a flag that Update reads to repeat steps after a delay. Setup gives the slider its range
 * and start value, and SetInteractable greys the control and blocks input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DistanceSelectionDropdown : MonoBehaviour
{
    [SerializeField] private Color _clubSelectedBGColor;
    [SerializeField] private Color _clubUnselectedBGColor;
    [SerializeField] private Color _clubSelectedTextColor;
    [SerializeField] private Color _clubUnselectedTextColor;
    [SerializeField] private Text _selectedDistance;
    [SerializeField] private DropdownSliderBaseView _dropdownSliderBaseView;
    [SerializeField] private SkillsAssessmentDropdownView _skillsAssessmentDropdownView;
    [SerializeField] private Slider _distanceSlider;
    [SerializeField] private Text _distanceValue;
    [SerializeField] private Image _bgImage;
    [SerializeField] private EventTrigger _minusBtnEvTrigger;
    [SerializeField] private EventTrigger _plusBtnEvTrigger;
    
    /// <summary>
    /// Reads and writes the slider directly, so the slider's clamping to its range and its change
    /// event apply to assignments here.
    /// </summary>
    public float Value
    {
        get { return _distanceSlider.value; }  
        set { _distanceSlider.value = value; }  
    }

    private bool _decreaseBtnPressed;
    private bool _increaseBtnPressed;
    /// <summary>
    /// Seconds a button must be held before repeat stepping begins.
    /// </summary>
    private const float StartChangingDelay = 0.8f;
    /// <summary>
    /// Steps per second while held, subject to frame rate: Update allows at most one step per
    /// frame.
    /// </summary>
    private const float ChangingSpeed = 20f;
    private float _startChangingTime;
    /// <summary>
    /// Accumulates fractional progress toward the next repeat step; unrelated to Value.
    /// </summary>
    private float _value;

    private float setupDistance;
    public float SetupDistance
    {
        get
        {
            return setupDistance;
        }
        set
        {
            setupDistance = value;
        }
    }

    private void Start()
    {
        // Fills both labels from the slider's current value before any input arrives.
        OnDistanceValueChanged();
        
        EventTrigger.TriggerEvent minusBtnDown = new EventTrigger.TriggerEvent();
        minusBtnDown.AddListener(delegate(BaseEventData arg)
        {
            _decreaseBtnPressed = true;
            // The press time starts the StartChangingDelay countdown that Update checks.
            _startChangingTime = Time.time;
        });
        _minusBtnEvTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerDown,
            callback = minusBtnDown
        });
    
        EventTrigger.TriggerEvent minusBtnUp = new EventTrigger.TriggerEvent();
        minusBtnUp.AddListener(delegate(BaseEventData arg)
        {
            _decreaseBtnPressed = false;
        });
        _minusBtnEvTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerUp,
            callback = minusBtnUp
        });

        EventTrigger.TriggerEvent minusBtnClick = new EventTrigger.TriggerEvent();
        minusBtnClick.AddListener(delegate(BaseEventData arg)
        {
            OnDistanceIncrement(-1);
        });
        _minusBtnEvTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerClick,
            callback = minusBtnClick
        });

        EventTrigger.TriggerEvent plusBtnDown = new EventTrigger.TriggerEvent();
        plusBtnDown.AddListener(delegate(BaseEventData arg)
        {
            _increaseBtnPressed = true;
            _startChangingTime = Time.time;
        });
        _plusBtnEvTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerDown,
            callback = plusBtnDown
        });
    
        EventTrigger.TriggerEvent plusBtnUp = new EventTrigger.TriggerEvent();
        plusBtnUp.AddListener(delegate(BaseEventData arg)
        {
            _increaseBtnPressed = false;
        });
        _plusBtnEvTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerUp,
            callback = plusBtnUp
        });

        EventTrigger.TriggerEvent plusBtnClick = new EventTrigger.TriggerEvent();
        plusBtnClick.AddListener(delegate(BaseEventData arg)
        {
            OnDistanceIncrement(1);
        });
        _plusBtnEvTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerClick,
            callback = plusBtnClick
        });
        
        
        // Needs a Button on this object. With a skills-assessment view assigned, clicks open that
        // screen; otherwise they toggle the dropdown slider view.
        if (_skillsAssessmentDropdownView == null)
        {
            GetComponent<Button>().onClick.AddListener(OnDropdownSliderClick);
        }
        else
        {
            GetComponent<Button>().onClick.AddListener(OnSkillsAssessmentDropdownClick);
        }

        // Keeps the labels in step with any change, including drags on the slider itself.
        _distanceSlider.onValueChanged.AddListener((float a) =>
        {
            OnDistanceValueChanged();
        });
    }

    private void Update()
    {
        if (!_decreaseBtnPressed && !_increaseBtnPressed)
        {
            return;
        }

        // Example: for a press at time 5.0, no repeat happens until Time.time reaches 5.8.
        if (Time.time - _startChangingTime < StartChangingDelay)
        {
            return;
        }
        
        // At 60 fps deltaTime is about 0.0167, adding about 0.33 per frame, so a step fires every
        // third frame, about 20 per second. At 30 fps it adds about 0.67 and steps every second
        // frame, about 15 per second, because the reset to zero drops the remainder.
        _value += Time.deltaTime * ChangingSpeed;
        
        if (_value >= 1)
        {
            _value = 0;
            if (_decreaseBtnPressed)
            {
                OnDistanceIncrement(-1);
            }
            
            if(_increaseBtnPressed)
            {
                OnDistanceIncrement(1);
            }
        }
    }

    /// <summary>
    /// The range is set before the value so distance is not clamped against the old range. Setting
    /// the value also fires the change listener if Start has already run.
    /// </summary>
    public void Setup(int distance, int minValue, int maxValue)
    {
        SetupDistance = distance;
        _distanceSlider.minValue = minValue;
        _distanceSlider.maxValue = maxValue;
        _distanceSlider.value = distance;
        _distanceValue.text = distance.ToString();
    }
    
    private void OnDropdownSliderClick()
    {
        // Unity's bool check treats a missing or destroyed view as absent.
        if (!_dropdownSliderBaseView)
        {
            return;
        }
        
        // Acts as a toggle: it opens the view as a pushed screen when hidden and hides it when
        // shown.
        if (!_dropdownSliderBaseView.gameObject.activeSelf)
        {
            ScreenController.Instance.ShowScreen<DropdownSliderBaseView>(false, ShowScreenMode.Push, _dropdownSliderBaseView.NameOfScreen);
        }
        else
        {
            _dropdownSliderBaseView.Hide();
        }
    }
    
    private void OnSkillsAssessmentDropdownClick()
    {
        // Keeps the instance the screen controller returns, so later clicks use its screen name.
        _skillsAssessmentDropdownView = ScreenController.Instance.ShowScreen<SkillsAssessmentDropdownView>(false, ShowScreenMode.Push, _skillsAssessmentDropdownView.NameOfScreen);
    }
    
    /// <summary>
    /// Returns the tail of parentName from its first digit on, or "-1" when there is no digit; e.g.
    /// "Club12" gives "12" and "Club3a" gives "3a".
    /// </summary>
    private string numberOfScreenToShow( string parentName )
    {
        string clubIndex = "-1";

        for( int i = 0; i < parentName.Length; i++)
        {
            if(parentName[i] >= '0'  &&  parentName[i] <= '9' && clubIndex == "-1")
            {
                clubIndex = parentName.Substring(i, parentName.Length - i);
                break;
            }
        }
        return clubIndex;
    }
	
    public void SetInteractable(bool enable)
    {
        // Enabled uses the selected colors and disabled the unselected ones. Raycasting and the
        // Button's interactable flag on this object switch with them, so a disabled control
        // ignores clicks.
        _bgImage.color = enable ? _clubSelectedBGColor : _clubUnselectedBGColor;
        _selectedDistance.color = enable ? _clubSelectedTextColor : _clubUnselectedTextColor;
		
        GetComponent<Image>().raycastTarget = enable;
        GetComponent<Button>().interactable = enable;
    }

    public void OnDistanceValueChanged()
    {
        // F0 rounds to a whole number, so 12.6 shows as "13"; both labels get the same text.
        _distanceValue.text = _selectedDistance.text = string.Format("{0:F0}", _distanceSlider.value);
    }

    public void OnDistanceIncrement(float val)
    {
        // The slider clamps to its range, so stepping past max or min leaves the value at the
        // limit. The refresh after it repeats what the change listener does when the value
        // actually changes.
        _distanceSlider.value += val;
        OnDistanceValueChanged();
    }

    /// <summary>
    /// Returns the existing component of type T on go, adding one only when none is found.
    /// </summary>
    private static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        var component = go.GetComponent<T>();
        if (!component)
            component = go.AddComponent<T>();
        return component;
    }
}
