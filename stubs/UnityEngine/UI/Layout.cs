// Stand-in of the UnityEngine.UI layout groups (Unity engine stand-in).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Arranges no children here, unlike Unity's layout groups.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
    }
}
