// Stand-in of the launch-monitor vendor's SDK (not available here): the interfaces the game implements for it.
using MelriTix.DalviRelSW;
using UnityEngine.SceneManagement;

namespace MelriTix.Interfaces
{
    public interface ILogger
    {
        string LogFilePath { get; }
        void Info(string value);
        void Warning(string value);
        void Error(string value);
        void Debug(string value);
    }

    public interface IInternetVerifier
    {
        TELDETORNetworkStateType GetNetworkState();
    }

    public interface ISWExternalInterface
    {
        string AppVersion { get; }
        string AppShortVersion { get; }
        TELDETORServerUrlMode ServerUrl { get; }
        TELDETORBoxChargingStateType OverridedChargingType { get; }
        bool IsCorrectSceneForUpdateMMS(Scene scene);
        bool IsEmulatorEnabled();
        void SetBatteryChecking(bool enable);
        void SetMMSData();
        void ShowEvaluationPeriodMessage(MMSLicense license);
        void ShowMessage(string header, string content, float showButtonsDelay = 0, bool autoHide = false);
    }
}
