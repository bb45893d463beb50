// Stand-in of the Club Insights partner SDK (namespaces smartsg and devicemanager, not available here): the game only keeps a PredsgResult field and imports devicemanager.
namespace smartsg
{
    /// <summary>
    /// A club-data result of the partner sensor; the game reads none of its members.
    /// </summary>
    public class PredsgResult
    {
    }
}

namespace devicemanager
{
    internal static class Placeholder
    {
    }
}
