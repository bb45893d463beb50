/*
 * Implements ILogger by forwarding each message to the static AppLog with a severity prefix such
 * as "INFO: ", so callers log through an instance.
 */
using MelriTix.Interfaces;
public class AppLogger : ILogger
{
    public AppLogger()
    {
        // Initialises the shared AppLog on every construction.
        AppLog.Init(true);
    }

    #region Properties

    public string LogFilePath
    {
        get
        {
            // Read from AppLog on each access rather than stored, so it follows whatever path
            // AppLog currently holds.
            return AppLog.CurrentLogPath;
        }
    }
    #endregion Properties

    #region Public Methods

    public void Info(string value)
    {
        AppLog.Log("INFO: " + value);
    }

    public void Warning(string value)
    {
        AppLog.Log("WARNING: " + value);
    }

    public void Error(string value)
    {
        AppLog.Log("ERROR: " + value);
    }
    public void Debug(string value)
    {
        AppLog.Log("DEBUG: " + value);
    }

    #endregion Public Methods

}
