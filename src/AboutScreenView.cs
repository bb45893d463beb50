using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The about screen; it shows the software version.
/// </summary>
public class AboutScreenView : UIScreen
{
    [SerializeField]
    private Text _versionText;

    public override void Show()
    {
        base.Show();
        _versionText.text = SoftwareVersion.Version;
    }
}
