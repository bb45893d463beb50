/*
 * Keeps a preparation overlay visible until a minimum delay since Start has passed and the counter
 * of pending processes has dropped to zero. Setting WaitProcessCounter above zero while no wait is
 * running reactivates the overlay and starts a new wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PrepareSceneView : MonoBehaviour, IProcessWaitScreen
{
    public int WaitProcessCounter
    {
        get => _waitProcessCounter;
        set
        {
            _waitProcessCounter = value;
            if (_waitCoroutine == null && _waitProcessCounter > 0)
            {
                StartWaitProcess();
            }
        }
    }

    [SerializeField]
    private Text _message;

    [SerializeField]
    private float _prepareDelay = 2f;

    private int _waitProcessCounter;

    private float _startTime;

    private Coroutine _waitCoroutine;

    private void Start()
    {
        _startTime = Time.time;
        StartWaitProcess();
    }

    public void SetMessage(string message)
    {
        _message.SetLocalizedText(message);
    }

    private void StartWaitProcess()
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        _waitCoroutine = StartCoroutine(WaitProcess());
    }

    private IEnumerator WaitProcess()
    {
        gameObject.SetActive(true);
        // _startTime is set only in Start, so a wait that starts after the delay has passed ends
        // as soon as the counter reaches zero.
        while (Time.time - _startTime < _prepareDelay || _waitProcessCounter > 0)
        {
            yield return null;
        }
        gameObject.SetActive(false);
        _waitCoroutine = null;
    }
}
