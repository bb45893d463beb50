/*
 * Collects shot data from a list of skill assessment target setups into in-memory XML documents
 * and writes them as UTF-8 files in an export folder under Unity's persistent data path. Serialize
 * walks every setup and every shot in it. Per-shot flight values go into one all-shots document.
 * Distance-to-pin and offline values go into per-distance documents keyed by the rounded target
 * distance. Each setup's two averages go into two average documents. Once all file groups are
 * written, Reset replaces the accumulators so the next call starts empty. Each document is a
 * CategoryDataset root holding one named series of key/value items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using MelriTix;
using UnityEngine;

public class SAGameSerializer
{
    /// <summary>
    /// Name attribute given to the single series in every exported document.
    /// </summary>
    private const string SeriesName = "Series 1";
    /// <summary>
    /// Key format for per-distance items. The placeholder is the item's one-based position in its
    /// series, so the third shot at a distance becomes "Swing 3".
    /// </summary>
    private const string SwingStringTemplate = "Swing {0}";

    private const string ExportFolder = "SA Export";

    private const string AllShotsDataFileName    = "AllShotData.xml";
    private const string AverageDTPShotsDataFileName    = "SAAverageDTP.xml";
    private const string AverageOfflineShotsDataFileName = "SAAverageOffline.xml";
    /// <summary>
    /// The placeholder is the rounded target distance, so a 150.4 target writes SADTP150Yards.xml.
    /// </summary>
    private const string DTPShotsDataFileTemplate = "SADTP{0}Yards.xml";
    private const string OfflineShotsDataFileTemplate = "SAOffline{0}Yards.xml";

    /// <summary>
    /// Accumulators filled by the Add methods and emptied by Reset after every Serialize call.
    /// </summary>
    private ShotsXmlData                    _allShotsXmlData;
    private ShotsXmlData                    _averageDTPXmlData;
    private ShotsXmlData                    _averageOfflineXmlData;
    /// <summary>
    /// Keyed by rounded target distance, with one document and one file per distinct key. Setups
    /// whose distances round to the same integer share a document.
    /// </summary>
    private Dictionary<int, ShotsXmlData>    _dtpXmlDatas;
    private Dictionary<int, ShotsXmlData>    _offlineXmlDatas;

    public SAGameSerializer()
    {
        // Prepares empty accumulators so the Add methods can append without null checks.
        Reset();
    }

    /// <summary>
    /// Distances are rounded with Mathf.RoundToInt, which rounds halves to even: 100.5 becomes 100
    /// and 101.5 becomes 102. An empty list still writes the all-shots file and both average files
    /// with empty series, but no per-distance files.
    /// </summary>
    public void Serialize(IList<SkillAssessmentTargetSetup> gameSetups)
    {
        foreach (var gameSetup in gameSetups)
        {
            foreach (var shotData in gameSetup.Shots)
            {
                AddShotDataToAllShotsXml(shotData.ShotFlightData, Mathf.RoundToInt(gameSetup.Distance));
                AddDTPValue(shotData.DistanceToPin, Mathf.RoundToInt(gameSetup.Distance));
                AddOfflineValue(shotData.ShotFlightData.offline, Mathf.RoundToInt(gameSetup.Distance));
            }
            // Added once per setup, after its shots. The average documents therefore hold one item
            // per setup in input order, and repeated distances produce repeated keys rather than
            // being merged.
            AddAverageDTPValue(gameSetup.AvgDistanceToPin, Mathf.RoundToInt(gameSetup.Distance));
            AddAverageOfflineValue(gameSetup.AvgOffline, Mathf.RoundToInt(gameSetup.Distance));
        }

        SerializeAllShotsData();
        SerializeDTPShotsData();
        SerializeOfflineShotsData();
        SerializeAverageDTPShotsData();
        SerializeAverageOfflineShotsData();
        // Runs after writing so items do not carry into the next export. A failed write is logged
        // inside SerializeShotData, so Reset still runs.
        Reset();
    }

    /// <summary>
    /// The all-shots and average documents are replaced with new objects. The dictionaries are
    /// created once and cleared on later calls. Each new ShotsXmlData already has an empty series
    /// list from its constructor.
    /// </summary>
    private void Reset()
    {
        _allShotsXmlData = new ShotsXmlData();
        _allShotsXmlData.SeriesClass.name = SeriesName;
        _averageDTPXmlData = new ShotsXmlData();
        _averageDTPXmlData.SeriesClass.name = SeriesName;
        _averageOfflineXmlData = new ShotsXmlData();
        _averageOfflineXmlData.SeriesClass.name = SeriesName;
        if (_dtpXmlDatas == null)
        {
            _dtpXmlDatas = new Dictionary<int, ShotsXmlData>();
        }
        else
        {
            _dtpXmlDatas.Clear();
        }
        if (_offlineXmlDatas == null)
        {
            _offlineXmlDatas = new Dictionary<int, ShotsXmlData>();
        }
        else
        {
            _offlineXmlDatas.Clear();
        }
    }

    /// <summary>
    /// Appends twelve flat items per shot, starting with Station, the rounded target distance
    /// widened to float. A reader must take items in runs of twelve to rebuild shots, so two shots
    /// give 24 items in order.
    /// </summary>
    private void AddShotDataToAllShotsXml(TFlightData flightData, int targetDistance)
    {
        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "Station",
            Value = targetDistance
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "ClubHeadSpeed",
            Value = flightData.clubSpeed
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "BallSpeed",
            Value = flightData.totalSpeedMPH
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add( new Item<string, float>
        {
            Key = "LaunchAngle",
            Value = flightData.launchAngle
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "Azimuth",
            Value = flightData.horizontalAngle
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "SizeSpin",
            Value = flightData.sideSpin
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add( new Item<string, float>
        {
            Key = "BackSpin",
            Value = flightData.backSpin
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "TotalSpin",
            Value = flightData.totalSpin
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "DescentAngle",
            Value = flightData.descentAngle
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "Carry",
            Value = flightData.carry
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "Offline",
            Value = flightData.offline
        });

        _allShotsXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = "PeakHeight",
            Value = flightData.maxHeight
        });
    }

    private void AddDTPValue(float dtp, int targetDistance)
    {
        // Creates the distance's document on first use.
        if (!_dtpXmlDatas.ContainsKey(targetDistance))
        {
            var data = new ShotsXmlData();
            data.SeriesClass.name = SeriesName;
            _dtpXmlDatas.Add(targetDistance, data);
        }
        var xmlData = _dtpXmlDatas[targetDistance];
        xmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = String.Format(SwingStringTemplate, xmlData.SeriesClass.SeriesList.Count + 1),
            Value = dtp
        });
    }

    /// <summary>
    /// Works like AddDTPValue but fills the offline dictionary, which has its own numbering per
    /// distance.
    /// </summary>
    private void AddOfflineValue(float offline, int targetDistance)
    {
        if (!_offlineXmlDatas.ContainsKey(targetDistance))
        {
            var data = new ShotsXmlData();
            data.SeriesClass.name = SeriesName;
            _offlineXmlDatas.Add(targetDistance, data);
        }
        var xmlData = _offlineXmlDatas[targetDistance];
        xmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = String.Format(SwingStringTemplate, xmlData.SeriesClass.SeriesList.Count + 1),
            Value = offline
        });
    }

    private void AddAverageDTPValue(float averageDTP, int targetDistance)
    {
        _averageDTPXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = targetDistance.ToString(),
            Value = averageDTP
        });
    }

    private void AddAverageOfflineValue(float averageOffline, int targetDistance)
    {
        _averageOfflineXmlData.SeriesClass.SeriesList.Add(new Item<string, float>
        {
            Key = targetDistance.ToString(),
            Value = averageOffline
        });
    }

    private void SerializeAllShotsData()
    {
        // The inner Path.Combine nests the file in the export folder, and the outer one places
        // that folder under persistentDataPath.
        var filePath = Path.Combine(Application.persistentDataPath, Path.Combine(ExportFolder, AllShotsDataFileName));
        SerializeShotData(_allShotsXmlData, filePath);
    }

    private void SerializeDTPShotsData()
    {
        // Writes one file per dictionary entry, named after its distance key.
        foreach (var xmlData in _dtpXmlDatas)
        {
            var filePath = Path.Combine(Application.persistentDataPath, Path.Combine(ExportFolder, String.Format(DTPShotsDataFileTemplate, xmlData.Key)));
            SerializeShotData(xmlData.Value, filePath);
        }
    }

    private void SerializeOfflineShotsData()
    {
        foreach (var xmlData in _offlineXmlDatas)
        {
            var filePath = Path.Combine(Application.persistentDataPath, Path.Combine(ExportFolder, string.Format(OfflineShotsDataFileTemplate, xmlData.Key)));
            SerializeShotData(xmlData.Value, filePath);
        }
    }

    private void SerializeAverageDTPShotsData()
    {
        var filePath = Path.Combine(Application.persistentDataPath, Path.Combine(ExportFolder, AverageDTPShotsDataFileName));
        SerializeShotData(_averageDTPXmlData, filePath);
    }

    private void SerializeAverageOfflineShotsData()
    {
        var filePath = Path.Combine(Application.persistentDataPath, Path.Combine(ExportFolder, AverageOfflineShotsDataFileName));
        SerializeShotData(_averageOfflineXmlData, filePath);
    }

    /// <summary>
    /// Creates the directory when missing, then creates or truncates the file with FileMode.Create.
    /// Any exception from directory creation, opening or serializing is caught and logged with the
    /// file name only, so the caller moves on to the other files.
    /// </summary>
    private void SerializeShotData(ShotsXmlData data, string filePath)
    {
        try
        {
            var xmlSerializer = new XmlSerializer(typeof(ShotsXmlData));
            string dirPath = Path.GetDirectoryName(filePath);
            // GetDirectoryName gives null for a root or null path. In that case nothing is written
            // and nothing is logged.
            if(dirPath == null)
            {
                return;
            }
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            {
                // Encoding.UTF8 makes the StreamWriter emit a byte order mark before the XML.
                var streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
                var namespaces = new XmlSerializerNamespaces();
                // Registering an empty prefix mapped to an empty namespace stops XmlSerializer
                // from adding its default xsi and xsd declarations to the root.
                namespaces.Add("", "");
                xmlSerializer.Serialize(streamWriter, data, namespaces);
            }
        }
        catch (Exception e)
        {
            AppLog.LogError($"Exception during serializing {Path.GetFileName(filePath)} : {e.Message}");
        }
    }
}

/// <summary>
/// Generic pair written as Key and Value child elements inside each Item element.
/// </summary>
public class Item<TKey, TValue>
{
    [XmlElement("Key")] public TKey Key;
    [XmlElement("Value")] public TValue Value;
}

/// <summary>
/// Serialized as a CategoryDataset root with one Series element, which carries a name attribute and
/// repeated Item children.
/// </summary>
[XmlRoot("CategoryDataset")]
public class ShotsXmlData
{
    [XmlElement("Series")] public Series SeriesClass;

    public ShotsXmlData()
    {
        // Lets callers set SeriesClass.name right after construction. XmlSerializer also relies on
        // parameterless constructors like this one.
        SeriesClass = new Series();
    }

    public class Series
    {
        [XmlAttribute("name")] public string name;
        [XmlElement("Item")] public List<Item<string, float>> SeriesList;

        public Series()
        {
            SeriesList = new List<Item<string, float>>();
        }
    }
}
