// Stand-in of UILineRenderer from Unity UI Extensions (store asset, not available here): a graphic that only stores its points.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points { get; set; }
    }
}
