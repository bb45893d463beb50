/*
 * Hosts a multi-step account registration flow, stepping between three registration screens and a
 * no-connection screen with an int index into SCREEN_ORDER. AccountRegistrationStart pushes the
 * view and opens either the first step or the no-connection screen. The step checks advance the
 * index, and OnClose and MoveBackward step back, with the CALLER slot popping the view. On the
 * last step CreateAccount checks the profile name with the server, subscribes to login and friend
 * events, and sends either a new account or a friend account request built from all three screens.
 * The matching completion or error handler unsubscribes and re-enables the inputs; on success it
 * also clears the screens and pops back toward the screen that started registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Ionic.Zip;
using Newtonsoft.Json;

public class RegistrationView : UIScreen
{
    /// <summary>
    /// Used as ints in screenIterator: NoInternet 0, MIN 1, CALLER 2, REG_1 3, REG_2 4, REG_3 5,
    /// MAX 6. MoveForward and MoveBackward count through this order, so inserting a member shifts
    /// every step.
    /// </summary>
    private enum SCREEN_ORDER
    {
        NoInternet,
        MIN,
        CALLER,
        REG_1,
        REG_2,
        REG_3,
        MAX
    }

    /// <summary>
    /// Shared with RegistrationScreen3 for captions, error icons and password rule labels.
    /// </summary>
    public static readonly Color32 NormalTextColor = new Color32(50, 50, 50, 180);
    public static readonly Color32 CorrectPasswordRuleColor = new Color32(96, 190, 109, 255);
    public static readonly Color32 ErrorPasswordRuleColor = new Color32(255, 152, 152, 255);
    
    public static readonly Color32 ErrorTextColor = new Color32(50, 50, 50, 180);
    public static readonly Color32 ErrorFillColor = new Color32(255, 152, 152, 180);
    
    public ShowHideAnimationHelper AnimationHelper;

    [Header("Registration")]
    public RegistrationScreen1 _regScreen1;
    public RegistrationScreen2 _regScreen2;
    public RegistrationScreen3 _regScreen3;

    public GameObject EmailIsNotUniquePopup;

    public GameObject Loading;
    public GameObject CreateAccountError;

    [Header("Screens")]
    public GameObject NoConnectionScreen;
    [SerializeField] private Button _noConnectionScreenCancelButton;

    /// <summary>
    /// Filled in Start with the three registration screens and the no-connection screen;
    /// TurnOffAllScreens deactivates every entry before one is shown.
    /// </summary>
    private List<GameObject> allScreens;
    
    private GameObject callingScreen;
    
    [Header("Connecting")]
    public bool BypassConnectionScreens = false;

    private ApplicationDataManager _applicationDataManager;

    /// <summary>
    /// Set after a successful creation so OnClose lets the view close instead of stepping back;
    /// Show resets it.
    /// </summary>
    private bool registrationFinished = false;

    /// <summary>
    /// Stored by AccountRegistrationStart; decides how many extra Back calls follow a successful
    /// creation.
    /// </summary>
    private eStartCreatingAccountFrom _createAccountFromType;

    private ShowHideSlideAnimationController showHideSlideAnimationController;

    /// <summary>
    /// Receives the profile name and password just before a new primary account is requested.
    /// </summary>
    private Action<string, string> _onCreateCallback;

    private int screenIterator = 0;

    private void Awake()
    {
        showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();
    }

    public void Init(ApplicationDataManager applicationDataManager)
    {
        _applicationDataManager = applicationDataManager;
    }

    public override void Show()
    {
        registrationFinished = false;
        
        showHideSlideAnimationController.SlideFromRightShow(true);

        TurnOffAllScreens();
    }

    public override void Hide()
    {
        showHideSlideAnimationController.SlideFromRightShow(false);
    }

    /// <summary>
    /// Returns true to let the view close. On any index other than REG_1 or NoInternet it steps
    /// back one screen and returns false; for example, index 5 becomes 4 and the second step shows.
    /// A finished registration always closes.
    /// </summary>
    public override bool OnClose()
    {
        if (registrationFinished)
        {
            return true;
        }

        if (screenIterator != (int)SCREEN_ORDER.REG_1 && screenIterator != (int)SCREEN_ORDER.NoInternet)
        {
            MoveBackward();
            return false;
        }

        return true;
    }

    void Start()
    {
        AddScreens();

        // The no-connection cancel button pops this view through ScreenController.
        _noConnectionScreenCancelButton.onClick.AddListener(() => ScreenController.Instance.Back());
    }

    private void AddScreens()
    {
        allScreens = new List<GameObject>();
        allScreens.Add(_regScreen1.gameObject);
        allScreens.Add(_regScreen2.gameObject);
        allScreens.Add(_regScreen3.gameObject);

        allScreens.Add(NoConnectionScreen);
    }

    private void TurnOffAllScreens()
    {
        foreach (GameObject obj in allScreens)
        {
            obj.SetActive(false);
        }
    }

    public void AccountRegistrationStart(Action<string, string> onCreateCallback, eStartCreatingAccountFrom createAccountFromType)
    {
        _createAccountFromType = createAccountFromType;
        _onCreateCallback = onCreateCallback;

        ScreenController.Instance.ShowScreen<RegistrationView>(false, ShowScreenMode.Push);

        // When online or bypassed, the index is set to CALLER so MoveForward lands on REG_1 (2 + 1
        // = 3). When offline, only the no-connection screen is active and the index is NoInternet,
        // where OnClose allows a direct close.
        if (NetworkInternetVerification.instance.VerifyInternetAvailability() == NetworkInternetVerification.NET_STATES.VERIFIED_ONLINE || BypassConnectionScreens)
        {
            screenIterator = (int)SCREEN_ORDER.CALLER;
            MoveForward();
        }
        else
        {
            NoConnectionScreen.SetActive(true);
            screenIterator = (int)SCREEN_ORDER.NoInternet;
        }
    }

    /// <summary>
    /// Errors on screen one stop here with their messages shown. Otherwise the inputs stay locked
    /// until the uniqueness callback or the error callback unlocks them. A unique email advances to
    /// REG_2, and a taken one shows EmailIsNotUniquePopup and stays.
    /// </summary>
    public void Registration1_Check()
    {
        if (_regScreen1.CheckErrors()) return;
        
        _regScreen1.SetActiveUIElements(false);
        
        LoginManager.CheckEmailUniqueness(_regScreen1.Email.text,
            result =>
            {
                if (result)
                {
                    TurnOffAllScreens();
                    MoveForward();
                }
                else
                {
                    EmailIsNotUniquePopup.gameObject.SetActive(true);
                }
                
                _regScreen1.SetActiveUIElements(true);
            },
            (error) =>
            {
                _regScreen1.SetActiveUIElements(true);
            
                AppLog.LogError($"Error during check email address uniqueness - {error}");
            });
    }

    /// <summary>
    /// Screen two has no server check: with no errors it moves straight on to REG_3.
    /// </summary>
    public void Registration2_Check()
    {
        if (!_regScreen2.CheckErrors())
        {
            TurnOffAllScreens();
            MoveForward();
        }
    }

    /// <summary>
    /// Jumps straight to the first step and resets screen three's error state and terms toggle;
    /// screen three's text fields keep their values.
    /// </summary>
    public void UICALL_ReturnToRegistration1()
    {
        TurnOffAllScreens();
        screenIterator = (int) SCREEN_ORDER.REG_1;
        _regScreen1.gameObject.SetActive(true);

        _regScreen3.DisableErrors();
        _regScreen3.TOS.isOn = false;
    }

    /// <summary>
    /// Screen three stays locked from here. A taken name or a request error unlocks it and puts the
    /// message on the profile name field. A free name goes on to CreateAccountProcess, whose
    /// completion or error handlers unlock it later.
    /// </summary>
    public void CreateAccount()
    {
        _regScreen3.SetActiveUIElements(false);
        
        LoginManager.CheckUserUniqueness(_regScreen3.ProfileNameInput.text,
            result =>
            {
                if (result)
                {
                    CreateAccountProcess();
                }
                else
                {
                    _regScreen3.SetActiveUIElements(true);
                    _regScreen3.SetEmailError(LocalizationManager.GetLocalizedString("CreateAccount_ProfileNameAlreadyTaken"));
                }
            },
            (error) =>
            {
                _regScreen3.SetActiveUIElements(true);
                _regScreen3.SetEmailError(error);
            });
    }

    private void CreateAccountProcess()
    {
        // With the terms toggle unchecked, CheckErrors reports it, the inputs are unlocked and
        // nothing is sent.
        if (!_regScreen3.CheckErrors())
        {
            bool isTreatLikeLefty = _regScreen1.LeftHandToggle.isOn;

            _applicationDataManager.SetUserHandednessFromRegistration(isTreatLikeLefty);

            // Subscriptions go on before the request so completion or failure events reach
            // OnCreateAccountFinished and OnCreateAccountError, which both remove them again.
            AddUserLoginSubscriptions();

            // With no MasterUser, a primary account is created and the callback gets the name and
            // password first. Otherwise a friend account is created and reports through
            // FriendManager events.
            if (LoginManager.MasterUser == null)
            {
                _onCreateCallback?.Invoke(_regScreen3.ProfileNameInput.text, _regScreen3.RegistrationPassword.text);
                    
                LoginManager.CreateAccount(GenerateParameters());
            }
            else
            {
                FriendManager.CreateFriendAccount(GenerateParameters());
            }
            
            CreateAccountError.SetActive(false);
            Loading.SetActive(true);
        }
        else
        {
            _regScreen3.SetActiveUIElements(true);
        }
    }

    /// <summary>
    /// A null message falls back to the error code's name. Inputs are unlocked and subscriptions
    /// dropped so a retry subscribes afresh.
    /// </summary>
    private void OnCreateAccountError(AuthErrorCode authErrorCode, string errorMessage)
    {
        _regScreen3.SetActiveUIElements(true);
        RemoveUserLoginSubscriptions();
        
        errorMessage = errorMessage ?? authErrorCode.ToString();

        if (authErrorCode == AuthErrorCode.AuthError)
        {
            if (errorMessage.Contains("Email"))
            {
                _regScreen3.SetEmailError(errorMessage);
            }
        }

        Loading.SetActive(false);
        _regScreen3.SetEmailError(errorMessage);
    }

    /// <summary>
    /// Runs on either a login event or a friend-added event. registrationFinished is set before
    /// Back so OnClose lets the view go rather than stepping back. The origin then decides any
    /// further Back calls. From ProfileSelectionPanel there is one more Back, and after 0.75 s
    /// ProfileSelectionView is pushed unless it is already active. From StartSessionPanel there is
    /// one more Back, and other origins stop after the first.
    /// </summary>
    public void OnCreateAccountFinished()
    {
        LoginManager.RememberUserForAutoSwitch(_regScreen3.ProfileNameInput.text);

        _regScreen3.SetActiveUIElements(true);
        RemoveUserLoginSubscriptions();
        CreateAccountError.SetActive(false);

        _regScreen1.ClearScreen();
        _regScreen2.ClearScreen();
        _regScreen3.ClearScreen();

        Loading.SetActive(false);

        registrationFinished = true;
        ScreenController.Instance.Back();

        if (_createAccountFromType == eStartCreatingAccountFrom.ProfileSelectionPanel)
        {
            ScreenController.Instance.Back();
            StartCoroutine(DelayedAction(() =>
            {
                if (!ScreenController.Instance.IsScreenActive<ProfileSelectionView>())
                {
                    ScreenController.Instance.ShowScreen<ProfileSelectionView>(false, ShowScreenMode.Push);
                }

            }, 0.75f));

            return;
        }

        if (_createAccountFromType == eStartCreatingAccountFrom.StartSessionPanel)
        {
            ScreenController.Instance.Back();
        }
    }
    
    /// <summary>
    /// Coroutine on this component: waits delay seconds of scaled game time via WaitForSeconds,
    /// then runs action if it is not null.
    /// </summary>
    private IEnumerator DelayedAction(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }

    /// <summary>
    /// Adapter for events that pass a Data.User; delegates to the parameterless overload.
    /// </summary>
    private void OnCreateAccountFinished(Data.User user)
    {
        OnCreateAccountFinished();
    }

    /// <summary>
    /// Required keys come from screens one and three; screen two's fields and the optional screen
    /// one fields are added only when filled. The profile name is sent as both username and
    /// nickname, gender is M when Male is on and F otherwise, and dexterity is L or R from the
    /// OfflineModeIsLefty preference. Spaces in names, lead source and address lines become %20, so
    /// "Mary Ann" is sent as "Mary%20Ann", while zip and phone go as typed.
    /// </summary>
    private Dictionary<string, string> GenerateParameters()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            { "username", _regScreen3.ProfileNameInput.text },
            { "password", _regScreen3.RegistrationPassword.text },
            { "email", _regScreen1.Email.text },
            { "nickname", _regScreen3.ProfileNameInput.text },
            { "gender", _regScreen1.Male.isOn ? "M" : "F" },
            { "firstname", _regScreen1.FirstName.text.Replace(" ", "%20") },
            { "lastname", _regScreen1.LastName.text.Replace(" ", "%20") },
            { "dexterity", PlayerPrefsX.GetBool("OfflineModeIsLefty") ? "L" : "R" }
        };

        // The dropdown caption "Select..." means nothing was chosen, so it is left out.
        if (!string.IsNullOrEmpty(_regScreen1.WhereFindUs.captionText.text) && !_regScreen1.WhereFindUs.captionText.text.Equals("Select..."))
        {
            parameters.Add("lead_source", _regScreen1.WhereFindUs.captionText.text.Replace(" ", "%20"));
        }

        // Country and state are sent as codes looked up in screen two's dictionaries; a value
        // missing from its dictionary is left out.
        if (!string.IsNullOrEmpty(_regScreen2.CountryValue) && _regScreen2.CountryCodes.ContainsKey(_regScreen2.CountryValue))
        {
            parameters.Add("country", _regScreen2.CountryCodes[_regScreen2.CountryValue]);
        }

        if (!string.IsNullOrEmpty(_regScreen2.Address1.text))
        {
            parameters.Add("shipping_address1", _regScreen2.Address1.text.Replace(" ", "%20"));
        }

        if (!string.IsNullOrEmpty(_regScreen2.Address2.text))
        {
            parameters.Add("shipping_address2", _regScreen2.Address2.text.Replace(" ", "%20"));
        }

        if (!string.IsNullOrEmpty(_regScreen2.City.text))
        {
            parameters.Add("shipping_city", _regScreen2.City.text.Replace(" ", "%20"));
        }

        if (!string.IsNullOrEmpty(_regScreen2.StateValue) && _regScreen2.StateCodes.ContainsKey(_regScreen2.StateValue))
        {
            parameters.Add("shipping_state", _regScreen2.StateCodes[_regScreen2.StateValue]);
        }

        if (!string.IsNullOrEmpty(_regScreen2.Zip.text))
        {
            parameters.Add("shipping_postal_code", _regScreen2.Zip.text);
        }

        if (!string.IsNullOrEmpty(_regScreen1.Telephone.text))
        {
            parameters.Add("phone_number", _regScreen1.Telephone.text);
        }

        return parameters;
    }

    /// <summary>
    /// Advances one step and clamps at REG_3 (MAX - 1 = 5), so repeated calls on the last step keep
    /// it shown.
    /// </summary>
    private void MoveForward()
    {
        screenIterator++;
        if (screenIterator >= (int)SCREEN_ORDER.MAX)
        {
            screenIterator = (int)SCREEN_ORDER.MAX - 1;
        }

        MoveScreen(screenIterator);
    }

    /// <summary>
    /// Steps back one; anything at or below MIN becomes CALLER. So from REG_1 (3 to 2) or from
    /// NoInternet (0 to -1, then 2) the view is popped.
    /// </summary>
    public void MoveBackward()
    {
        screenIterator--;
        if (screenIterator <= (int)SCREEN_ORDER.MIN)
        {
            screenIterator = (int)SCREEN_ORDER.CALLER;
        }        

        MoveScreen(screenIterator);
    }

    /// <summary>
    /// Deactivates all screens, then shows the one for index. CALLER pops this view, and NoInternet
    /// shows nothing here. Entering REG_3 focuses the profile name field and hides the loading and
    /// account error objects.
    /// </summary>
    private void MoveScreen(int index)
    {
        SCREEN_ORDER order = (SCREEN_ORDER) index;

        TurnOffAllScreens();

        switch (order)
        {
            case SCREEN_ORDER.NoInternet:
            {
                break;
            }
            case SCREEN_ORDER.CALLER:
                ScreenController.Instance.Back();
                break;
            case SCREEN_ORDER.REG_1:
                _regScreen1.gameObject.SetActive(true);
                _regScreen1.ResetDropdown();
                break;
            case SCREEN_ORDER.REG_2:
                _regScreen2.gameObject.SetActive(true);
                _regScreen2.ResetDropdown();
                break;
            case SCREEN_ORDER.REG_3:
                _regScreen3.gameObject.SetActive(true);
                _regScreen3.ProfileNameInput.Select();
                CreateAccountError.SetActive(false);
                Loading.SetActive(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Friend errors carry only a message, so they are reported as AuthError.
    /// </summary>
    private void FriendManager_OnErrorAddFriend(string error)
    {
        OnCreateAccountError(AuthErrorCode.AuthError, error);
    }

    /// <summary>
    /// The same handlers serve both the primary account path through LoginManager and the friend
    /// path through FriendManager; RemoveUserLoginSubscriptions mirrors each line.
    /// </summary>
    private void AddUserLoginSubscriptions()
    {
        LoginManager.OnUserLogInComplete += OnCreateAccountFinished;
        FriendManager.OnAddFriend += OnCreateAccountFinished;

        LoginManager.OnUserLogInFail += OnCreateAccountError;
        FriendManager.OnErrorAddFriend += FriendManager_OnErrorAddFriend;
    }

    private void RemoveUserLoginSubscriptions()
    {
        LoginManager.OnUserLogInComplete -= OnCreateAccountFinished;
        FriendManager.OnAddFriend -= OnCreateAccountFinished;

        LoginManager.OnUserLogInFail -= OnCreateAccountError;
        FriendManager.OnErrorAddFriend -= FriendManager_OnErrorAddFriend;
    }
}
