using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// A player's saved presets for one game-improvement mode (bag mapping or wedge matrix) and the
/// setup of the last game, stored as JSON. Preset names are unique: adding a preset under a name
/// already used replaces that preset in its place.
/// </summary>
public class UserGameImprovementsSettings<T> : ISetupPresetsCollection<T> where T : class, ISetupPreset
{
    [JsonProperty("Presets")]
    private List<T> _presets = new List<T>();

    public T LastGameSettings { get; set; }

    [JsonIgnore]
    public IEnumerable<T> Presets => _presets;

    public void AddPreset(T preset)
    {
        var index = _presets.FindIndex(p => p.PresetName == preset.PresetName);
        if (index >= 0)
        {
            _presets[index] = preset;
        }
        else
        {
            _presets.Add(preset);
        }
    }

    /// <summary>
    /// Null when no preset has that name.
    /// </summary>
    public T GetPreset(string name)
    {
        return _presets.FirstOrDefault(p => p.PresetName == name);
    }

    /// <summary>
    /// Replaces the preset of the same name in its place; a preset whose name is not stored is
    /// ignored.
    /// </summary>
    public void UpdatePreset(T preset)
    {
        var index = _presets.FindIndex(p => p.PresetName == preset.PresetName);
        if (index >= 0)
        {
            _presets[index] = preset;
        }
    }

    public void RemovePreset(string name)
    {
        _presets.RemoveAll(p => p.PresetName == name);
    }
}
