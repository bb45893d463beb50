/*
 * Works out the device ESN and runs the startup online or offline checks, once per process. The
 * static flag makes any later Awake a no-op. Setup reads build info, then gives the security
 * wrapper two loggers, a network verifier and an external interface. After that it asks the same
 * verifier for the network state. When the state is verified online, it picks an ESN, requests the
 * app version with a hash of that ESN and records the online date. Otherwise it starts the
 * offline-use check one second later.
 */
using Security;
using UnityEngine;

public class AppInitializeManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the flag is shared by every instance and lasts across scene loads. It is set only
    /// after all setup has run.
    /// </summary>
    private static bool _isInitialized = false;

    public static string Esn { get; private set; } = "";

    private void Awake()
    {
        if (_isInitialized)
        {
            return;
        }

        SoftwareVersion.ReadBuildInfo();
        AppInternetVerifier appNetworkVeriiier = new AppInternetVerifier();

        var logger = new SWLogger();
        var extLogger = new AppLogger();
        var exterface = new SWExternalInterface();
        SecurityWrapperInitializer.Instance.WrapperInstance.Init(logger, extLogger, appNetworkVeriiier, exterface);

        AppLog.SetSdkLogPath();

        // This is the same verifier instance that was handed to the wrapper's Init above.
        var networkState = appNetworkVeriiier.GetNetworkState();
        var localEsn = DatabaseManager.GetESNFromLastActiveSessions();
        AppLog.Log("NETWORK STATE: " + networkState.ToString());

        if (networkState == MelriTix.TELDETORNetworkStateType.TELDETOR_NETWORK_VERIFIED_ONLINE)
        {
            // ESN fallback order is the live service ESN, then the service's cached ESN, then the
            // ESN of the last active session in the local database. Esn can still be empty if all
            // three are empty.
            if (string.IsNullOrEmpty(SecurityWrapperService.Instance.ESN))
            {
                Esn = SecurityWrapperService.Instance.CachedEsn;
                if (string.IsNullOrEmpty(Esn))
                {
                    Esn = localEsn;
                }
            }
            else
            {
                Esn = SecurityWrapperService.Instance.ESN;
            }

            SoftwareVersionUpdateController.GetAppVersion(SoftwareVersion.ShortVersion, HashValueManager.CreateHashValue(Esn));
            OfflineUseController.UpdateLastOnlineDate();
        }
        else
        {
            // The flag below is set right away, so the coroutine runs later, after initialization
            // counts as done.
            StartCoroutine(CheckOfflineUse());
        }

        _isInitialized = true;
    }

    private System.Collections.IEnumerator CheckOfflineUse()
    {
        yield return new WaitForSeconds(1f);
        OfflineUseController.CheckOfflineUse();
    }
}
