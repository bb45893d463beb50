/*
 * Entry points for menu buttons that start the driving range in a chosen game mode. Each Load…
 * method stores a rules type, then calls VerifyESN. If the security service reports a connection
 * and a checked license, the type goes into CGameSelectManager.GameSelected and the game scene
 * opens through the loading screen. If not, a warning text is shown and hidden again five seconds
 * later. UIData is cleared before every scene change made here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Security;
using System.Collections;

/// <summary>
/// A script that loads individual levels.
/// </summary>
public class LoadLvls : MonoBehaviour
{
    public const string SplashLevelName = "SplashSceneNew";
    public const string MainMenuLevelName = "MainNew";
    public const string GameLevelName = "DrivingRangePC";

    /// <summary>
    /// Written by the Load… button methods and read only by LoadLevel. It holds the last mode
    /// clicked, even if that click was refused.
    /// </summary>
    private GameTypeModel.GAME_RULES_TYPE _selectedGameType;

    [SerializeField] private Text _dashboardUserFeedback;

    /// <summary>
    /// Load a level via the loading screen.
    /// </summary>
    /// <param name="name">Name of the level to load.</param>
    public void Load(string name)
    {

        // Shared UI data is cleared before the scene changes. LoadLevelDelayed does the same.
        MonoSingleton<UIData>.Singleton.ClearAll();

        AsyncSceneLoadingView.LoadScene(name, 3f);
    }

    /// <summary>
    /// Coroutine variant: waits two seconds, then loads the scene directly with SceneManager
    /// instead of through the loading screen.
    /// </summary>
    public IEnumerator LoadLevelDelayed(string name)
    {
        yield return new WaitForSeconds(2f);

        MonoSingleton<UIData>.Singleton.ClearAll();

        SceneManager.LoadScene(name);
    }

    public void LoadPracticeLevel()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.Practice;
        VerifyESN();
    }

    public void LoadLongDrivChallenge()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.LongDrive;
        VerifyESN();
    }

    public void LoadTargetPracticeChallenge()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.Bullseye;
        VerifyESN();
    }

    public void LoadClosestToPinChallenge()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.ClosestToPin;
        VerifyESN();
    }

    public void LoadSkillsAssessment()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.SkillsAssessment;
        VerifyESN();
    }

    public void LoadBagMapping()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.BagMapping;
        VerifyESN();
    }

    public void LoadWedgeMatrix()
    {
        _selectedGameType = GameTypeModel.GAME_RULES_TYPE.WedgeMatrix;
        VerifyESN();
    }

    /// <summary>
    /// Both the connection flag and the license flag must be true. If either is false, no scene
    /// loads and the user only sees the warning.
    /// </summary>
    private void VerifyESN()
    {
        if (SecurityWrapperService.Instance.IsConnected && SecurityWrapperService.Instance.IsLicenseChecked)
        {
            LoadLevel();

            return;
        }
        else
        {
            ShowDeviceConnectivityWarning();

            return;
        }
    }

    private void ShowDeviceConnectivityWarning()
    {
        _dashboardUserFeedback.gameObject.SetActive(true);
        _dashboardUserFeedback.text = "Please Verify Device Connectivity";
        // Cancels any pending hide, so repeated failed clicks restart the five-second timer. It
        // also stops every other coroutine running on this component, including a LoadLevelDelayed
        // in progress.
        StopAllCoroutines();
        StartCoroutine(HideObjectThrough(5f, _dashboardUserFeedback.gameObject));
    }

    private IEnumerator HideObjectThrough(float seconds, GameObject go)
    {
        yield return new WaitForSeconds(seconds);
        go.SetActive(false);
    }


    void LoadLevel()
    {
        // The mode is stored in a static field before the scene load starts, so it is already set
        // when the game scene begins.
        CGameSelectManager.GameSelected = _selectedGameType;

        Load(GameLevelName);
    }


}
