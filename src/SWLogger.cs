/*
 * Implements ILogger like AppLogger but tags each message with a "(Wrapper ...)" prefix and
 * reports AppLog's wrapper log path, while messages still go through AppLog.Log.
 */
using MelriTix.Interfaces;
public class SWLogger : ILogger
{
    #region Constructors

    public SWLogger()
    {
        AppLog.Init(true);
    }

    #endregion Constructors

    #region Properties

    public string LogFilePath
    {
        get
        {
            // Read from AppLog on each access rather than cached.
            return AppLog.CurrentWrapperLogPath;

        }
    }
    #endregion Properties

    #region Public Methods

    public void Info(string value)
    {
        AppLog.Log("(Wrapper Info): " + value);
    }


    public void Warning(string value)
    {
        AppLog.Log("(Wrapper Warning): " + value);
    }


    public void Error(string value)
    {
        AppLog.Log("(Wrapper Error): " + value);
    }


    public void Debug(string value)
    {
        AppLog.Log("(Wrapper Debug): " + value);
    }

    #endregion Public Methods

}
