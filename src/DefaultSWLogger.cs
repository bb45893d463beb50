/*
 * Sends each level to the Unity console like the plain logger but with an SW prefix, so these
 * lines can be told apart; LogFilePath is empty because nothing is written to a file.
 */
using MelriTix.Interfaces;

public class DefaultSWLogger : ILogger
{    
    public string LogFilePath { get { return string.Empty; } }

    public void Debug(string value)
    {
        UnityEngine.Debug.Log("SW DEBUG: " + value);
    }

    public void Error(string value)
    {
        UnityEngine.Debug.LogError("SW ERROR: " + value);
    }

    public void Info(string value)
    {
        UnityEngine.Debug.Log("SW INFO: " + value);
    }

    public void Warning(string value)
    {
        UnityEngine.Debug.LogWarning("SW WARNING: " + value);
    }
}
