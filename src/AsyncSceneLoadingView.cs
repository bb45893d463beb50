/*
 * Shows a loading screen prefab under the canvas tagged MainCanvas and loads a scene in the
 * background. A coroutine resets the bar, waits briefly, starts the load with activation held
 * back, and fills the bar over the given time. It then waits until loading is ready before
 * switching scenes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AsyncSceneLoadingView : MonoBehaviour {

	private const string PrefabName = "Prefabs/LoadingScreen";

	[SerializeField]
	private Slider _loadingProgressBar;
	[SerializeField]
    private Text _loadingPercent;

    private readonly WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();

    private AsyncOperation _asyncOperation;

    /// <summary>
    /// Instantiate loading view object in main canvas
    /// </summary>
    /// <param name="sceneName">name of next scene</param>
    /// <param name="loadignTime">time during loading bar is filling</param>
    public static void LoadScene(string sceneName, float loadignTime) {
        GameObject mainCanvasObject = GameObject.FindGameObjectWithTag("MainCanvas");
        GameObject loadignScreen = Instantiate(Resources.Load(PrefabName), mainCanvasObject.transform) as GameObject;
        AsyncSceneLoadingView component = loadignScreen.GetComponent<AsyncSceneLoadingView>();
        component.InitLoadingScene(sceneName, loadignTime);
    }

    private void InitLoadingScene(string sceneName, float loadignTime) {
        StartCoroutine(StartLoadingScene(sceneName, loadignTime));
    }

    private IEnumerator StartLoadingScene(string sceneName, float loadignTime) {
        _loadingProgressBar.value = 0;
        _loadingPercent.text = 0f.ToString("P0");

        yield return new WaitForSeconds(0.25f); //hope it is enought to let other scene make changes before async operation
        _asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        // Holding activation keeps the new scene from replacing this one before the bar finishes;
        // while activation is held, Unity stops progress at 0.9.
        _asyncOperation.allowSceneActivation = false;

        // The bar follows elapsed time, not load progress: with loadignTime 2 at 60 frames per
        // second, it takes about 120 frames to reach 1.
        for (float countTimer = 0, fillAmount = 0; fillAmount < 1; countTimer += Time.smoothDeltaTime)
        {
            fillAmount = countTimer / loadignTime;

            if (fillAmount > 1)
            {
                fillAmount = 1;
            }

            yield return _waitForEndOfFrame;

            _loadingProgressBar.value = fillAmount;
            _loadingPercent.text = fillAmount.ToString("P0");
        }

        // 0.9 is the ceiling while activation is held, so this waits until everything but
        // activation is done.
        while (_asyncOperation.progress < 0.9f)
        {
            yield return null;
        }

        _asyncOperation.allowSceneActivation = true;
    }
}
