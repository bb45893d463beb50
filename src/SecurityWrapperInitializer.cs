/*
 * Keeps one instance alive across scene loads and relays its Unity lifecycle callbacks to a single
 * SecurityWrapperService that it creates in Awake; later copies destroy themselves and never
 * create a service.
 */
using Security;
using UnityEngine;

public class SecurityWrapperInitializer : MonoBehaviour
{
    public static SecurityWrapperInitializer Instance { get { return _instance; } }
    public SecurityWrapperService WrapperInstance { get { return _securityWrapperService; } }

    private static SecurityWrapperInitializer _instance;

    private SecurityWrapperService _securityWrapperService;

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject); //do not yet need this would be helpful for other platforms
        _instance = this;

        _securityWrapperService = new SecurityWrapperService();
    }

    private void OnEnable()
    {
        // OnEnable runs right after Awake, even on a copy already queued for destruction whose
        // service is null, so each relay uses ?. to skip it.
        _securityWrapperService?.OnEnable();
    }

    private void Start()
    {
        _securityWrapperService?.Start();
    }

    private void Update()
    {
        _securityWrapperService?.Update();
    }

    private void OnDisable()
    {
        _securityWrapperService?.OnDisable();
    }

    private void OnApplicationPause(bool pauseStatus)
    {        
        _securityWrapperService?.OnApplicationPause(pauseStatus);
    }        
}
