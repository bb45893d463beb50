using System.Collections.Generic;
using MelriTix;
using Security;

/// <summary>
/// Feature access granted by the device licence. Nothing is granted until the security wrapper
/// hands over its licence data through SetMMSData.
/// </summary>
public static class MembershipManager
{
    private static readonly HashSet<STSWMMSFeatureFlagType> _features = new HashSet<STSWMMSFeatureFlagType>();

    public static bool GetAccess(STSWMMSFeatureFlagType feature)
    {
        return _features.Contains(feature);
    }

    public static void SetMMSData()
    {
        _features.Clear();
        _features.UnionWith(SecurityWrapperService.Instance.MMSFeatures);
    }
}
