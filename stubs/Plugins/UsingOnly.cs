// Stand-in of third-party namespaces (store assets, not available here) that src/ only names in using lines: one internal placeholder each.
namespace BestHTTP
{
    internal static class Placeholder
    {
    }
}

namespace I2.Loc
{
    internal static class Placeholder
    {
    }
}

namespace DoozyUI
{
    internal static class Placeholder
    {
    }
}

namespace DigitalOpus.MB.Core
{
    internal static class Placeholder
    {
    }
}

namespace VacuumShaders.PrefabDistributionSystem
{
    internal static class Placeholder
    {
    }
}
