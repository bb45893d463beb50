/*
 * Writes each log level to the Unity console with a level prefix, using LogError and LogWarning
 * for errors and warnings; nothing is written to a file, so LogFilePath is empty.
 */
using MelriTix.Interfaces;

public class DefaultLogger : ILogger
{    
    public string LogFilePath { get { return string.Empty; } }

    public void Debug(string value)
    {
        UnityEngine.Debug.Log("DEBUG: " + value);
    }

    public void Error(string value)
    {
        UnityEngine.Debug.LogError("ERROR: " + value);
    }

    public void Info(string value)
    {
        UnityEngine.Debug.Log("INFO: " + value);
    }

    public void Warning(string value)
    {
        UnityEngine.Debug.LogWarning("WARNING: " + value);
    }
}
