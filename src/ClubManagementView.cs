/*
 * Screen with two tabs, bag statistics and bag management, that both work on the current user's
 * bag. Show slides the screen in and, the first time or after a reset, loads the user's first bag
 * from the database, creating and saving a bag named "MyBag" if the user has none. Both subviews
 * are then initialised with that bag. Hiding the screen or changing the logged-in user
 * de-initialises the subviews and returns the toggles to the stats tab, so the next Show reloads.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Origin;

public class ClubManagementView : UIScreen {
    [SerializeField] private Toggle _bagStatsTabToggle;
    [SerializeField] private Toggle _manageBagToggle;
    [SerializeField] private BagStatsView _statsView;
    [SerializeField] private ManageBagView _manageBagView;
    [SerializeField] private GameObject _loader;

    private bool _isInited;
    private UserBag _userBag;
    
    private ShowHideSlideAnimationController _showHideSlideAnimationController;

    private void Awake() {
        _showHideSlideAnimationController = GetComponent<ShowHideSlideAnimationController>();
        // The subscription is removed in OnDestroy.
        LoginManager.OnCurrentUserChanged += DeInit;
    }

    public override void Hide() {
        _isInited = false;
        DeInit();
        _showHideSlideAnimationController.SlideFromRightShow(false);
    }

    public override void Show() {
        _showHideSlideAnimationController.SlideFromRightShow(true);

        // The loader is switched on and off within the same synchronous call.
        if (!_isInited) {
            _loader.SetActive(true);
            Init();
            _loader.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the stats toggle itself rather than isOn, so the two panels are always opposite states
    /// of that one toggle.
    /// </summary>
    public void OnBagStatsTabToggle(bool isOn) {
        _statsView.gameObject.SetActive(_bagStatsTabToggle.isOn);
        _manageBagView.gameObject.SetActive(!_bagStatsTabToggle.isOn);
    }

    private void Init() {
        // If no user is logged in, nothing is loaded and _isInited stays false, so every Show
        // tries again.
        if (LoginManager.IsUserLoggedIn) {
            var bagsCollection = DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id);
            
            if (bagsCollection.Count > 0) {
                // Only the first stored bag is used when there are several.
                _userBag = bagsCollection[0];
                     
            } else {
                _userBag = DataEntry.GetInstance<UserBag>(DatabaseManager.GetAvailableId<UserBag>());
                _userBag.BagName = "MyBag";
                _userBag.User = LoginManager.CurrentUserData;
                
                DatabaseManager.InsertOrUpdate(_userBag);
            }

            _manageBagView.Init(_userBag);
            _statsView.Init(_userBag);
            
            _isInited = true;
        }
    }

    private void DeInit() {
        _isInited = false;
        _statsView.DeInit();
        _manageBagView.DeInit();
        _bagStatsTabToggle.isOn = true;
        _manageBagToggle.isOn = false;
    }
    
    private void OnDestroy() {
        LoginManager.OnCurrentUserChanged -= DeInit;
    }
}
