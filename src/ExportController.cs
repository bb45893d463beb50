/*
 * Shared helpers for exporters: build a timestamped file path in an Export folder under Unity's
 * persistent data path, creating the folder when absent, and open Windows Explorer with the
 * finished file selected.
 */
using System;
using System.IO;
using UnityEngine;

public abstract class ExportController
{
    protected string GenerateDocumentPath(string prefix, string extension)
    {
        var persistentDataPath = Application.persistentDataPath;
        var folder = "Export";
        var dirPath = $"{persistentDataPath}/{folder}";
        if (!Directory.Exists(dirPath)) { Directory.CreateDirectory(dirPath); }
        // Two-digit month, day and year, then hour, minute and second; two exports with one prefix
        // in the same second get the same name.
        var fileName =
            string.Format(
                "Export_{0}_{1:00}{2:00}{3:00}_{4:00}{5:00}{6:00}.{7}",
                prefix,
                DateTime.Now.Month,
                DateTime.Now.Day,
                DateTime.Now.Year,
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                DateTime.Now.Second,
                extension);
        return $"{dirPath}/{fileName}";
    }

    protected void FinalizeExport(string fullPath)
    {
        fullPath = fullPath.Replace("/", "\\");
        System.Diagnostics.Process.Start("explorer.exe", "/select," + fullPath);
    }
}
