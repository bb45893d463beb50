using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using Security;
using UnityEngine;

/// <summary>
/// The app's log: every line goes to the console and, after Init(true), to the current log file
/// under persistentDataPath/Logs. Each run starts a new current log and keeps the one before as
/// the previous log; the device library's own log is kept the same way.
/// </summary>
public static class AppLog
{
    private const string DevKey = "YOUR_DEV_KEY";
    private const string LogFolderName = "Logs";
    private const string AppLogName = "app.log";
    private const string WrapperLogName = "wrapper.log";
    private const string PreviousPrefix = "previous_";

    private static readonly object _fileLock = new object();
    private static bool _isInitialized;
    private static bool _isSdkLogPathSet;
    private static bool _writeToFile;

    public static string CurrentLogPath
    {
        get { return Path.Combine(LogFolder, AppLogName); }
    }

    /// <summary>
    /// Where the device library writes its own log; empty until SetSdkLogPath.
    /// </summary>
    public static string CurrentWrapperLogPath
    {
        get { return _isSdkLogPathSet ? Path.Combine(LogFolder, WrapperLogName) : string.Empty; }
    }

    public static bool IsCurrentLogExist
    {
        get { return File.Exists(CurrentLogPath); }
    }

    public static bool IsPreviousLogExist
    {
        get { return File.Exists(PreviousPath(AppLogName)); }
    }

    private static string LogFolder
    {
        get { return Path.Combine(Application.persistentDataPath, LogFolderName); }
    }

    /// <summary>
    /// The first call starts this run's log file, keeping the last run's as the previous log.
    /// Later calls only switch file writing on.
    /// </summary>
    public static void Init(bool writeToFile)
    {
        lock (_fileLock)
        {
            _writeToFile |= writeToFile;
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            Directory.CreateDirectory(LogFolder);
            KeepAsPrevious(AppLogName);
        }
    }

    /// <summary>
    /// Points the device library's log at this run's wrapper log, keeping the last run's as the
    /// previous one.
    /// </summary>
    public static void SetSdkLogPath()
    {
        lock (_fileLock)
        {
            if (_isSdkLogPathSet)
            {
                return;
            }
            Directory.CreateDirectory(LogFolder);
            KeepAsPrevious(WrapperLogName);
            _isSdkLogPathSet = true;
        }
    }

    public static void Log(string message)
    {
        Debug.Log(message);
        WriteLine(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
        WriteLine("ERROR: " + message);
    }

    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
        WriteLine("EXCEPTION: " + exception);
    }

    /// <summary>
    /// Zips the current or the previous logs (app and device library) and sends them to the
    /// server with the note. Exactly one of the callbacks runs.
    /// </summary>
    public static void SendLogsToServer(bool currentLogs, string note, Action onSuccess, Action onError)
    {
        string zip;
        try
        {
            zip = ZipLogs(currentLogs);
        }
        catch (Exception e)
        {
            LogException(e);
            onError?.Invoke();
            return;
        }

        var parameters = new Dictionary<string, string>
        {
            { RequestFields.DevKey, DevKey },
            { RequestFields.Esn, SecurityWrapperService.Instance?.ESN ?? string.Empty },
            { RequestFields.SoftwareVersion, SoftwareVersion.ShortVersion },
            { RequestFields.Platform, Application.platform.ToString() },
            { RequestFields.Note, note },
            { RequestFields.LogFile, zip }
        };

        WebService.CallWebService(ServerRequest.SendLogs, parameters, response =>
        {
            if (response.Success)
            {
                onSuccess?.Invoke();
            }
            else
            {
                LogError("Sending logs failed: " + response.Message);
                onError?.Invoke();
            }
        });
    }

    private static string PreviousPath(string logName)
    {
        return Path.Combine(LogFolder, PreviousPrefix + logName);
    }

    private static void KeepAsPrevious(string logName)
    {
        string current = Path.Combine(LogFolder, logName);
        if (File.Exists(current))
        {
            File.Move(current, PreviousPath(logName), true);
        }
    }

    private static void WriteLine(string message)
    {
        if (!_writeToFile)
        {
            return;
        }
        lock (_fileLock)
        {
            File.AppendAllText(CurrentLogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
        }
    }

    /// <summary>
    /// Returns the zip as base64, holding whichever of the two logs exist.
    /// </summary>
    private static string ZipLogs(bool currentLogs)
    {
        string appLog = currentLogs ? CurrentLogPath : PreviousPath(AppLogName);
        string wrapperLog = currentLogs ? Path.Combine(LogFolder, WrapperLogName) : PreviousPath(WrapperLogName);

        lock (_fileLock)
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                foreach (string path in new[] { appLog, wrapperLog })
                {
                    if (File.Exists(path))
                    {
                        zip.AddEntry(Path.GetFileName(path), File.ReadAllBytes(path));
                    }
                }
                zip.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
