/*
 * Fills the Dropdown on the same GameObject at Start with one option per line of List, first
 * clearing existing options when ClearOnPush is set. Lines are read with StreamReader.ReadLine, so
 * \n and \r\n both split entries and a trailing newline adds no empty option.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class UIFillDropDown : MonoBehaviour
{
    private Dropdown _dd;
    private Dropdown dd
    {
        get
        {
            if (_dd == null)
            {
                _dd = gameObject.GetComponent<Dropdown>();
            }
            return _dd;
        }
    }
    [TextArea] public string List; // One line per entry
    public bool ClearOnPush = true;
    void Start()
    {
        if (ClearOnPush)
        {
            dd.ClearOptions();
        }
        List<string> lines = new List<string>();
        using (StreamReader reader = new StreamReader(GenerateStreamFromString(List)))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lines.Add(line);
            }
        }
        dd.AddOptions(lines);
    }

    /// <summary>
    /// Writes s to a MemoryStream with the writer's default UTF-8 encoding and rewinds it;
    /// disposing the reader in Start also closes this stream.
    /// </summary>
    public static Stream GenerateStreamFromString(string s)
    {
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        writer.Write(s);
        writer.Flush();
        stream.Position = 0;
        return stream;
    }
}
