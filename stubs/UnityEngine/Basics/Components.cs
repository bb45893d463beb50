// Stand-in of Unity's rendering, canvas and animation components; they store what they are given (Unity engine stand-in).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>
        /// Both conversions return the point unchanged in this stub, where Unity projects it
        /// through the camera's position, rotation and field of view.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                }
                return m_Material;
            }
            set => m_Material = value;
        }

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
    }

    // Physics.Raycast meets it as a flat unit quad in its object's local x-y plane (Unity's Quad mesh), with u/v 0 to 1 across it.
    public class MeshCollider : Collider
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set
            {
                var resized = new Vector3[value < 0 ? 0 : value];
                System.Array.Copy(m_Positions, resized, System.Math.Min(m_Positions.Length, resized.Length));
                m_Positions = resized;
            }
        }

        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            if (positions == null)
            {
                return;
            }
            System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        internal string CurrentState { get; private set; }

        internal IEnumerable<string> PendingTriggers => m_Triggers;

        /// <summary>
        /// Only the state name is stored, and layer and normalizedTime are ignored. Unity's
        /// Animator would also start playing the state's animation.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
        }

        public void SetTrigger(string name) => m_Triggers.Add(name);

        public void SetBool(string name, bool value) => m_Bools[name] = value;

        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var value) && value;
    }

    public class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; }

        public void Invalidate()
        {
        }

        // Lays the text out with the settings; the stand-in draws no glyphs, so best fit keeps the largest size it allows.
        public bool Populate(string str, TextGenerationSettings settings)
        {
            fontSizeUsedForBestFit = settings.resizeTextForBestFit ? settings.resizeTextMaxSize : settings.fontSize;
            return true;
        }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public Vector2 generationExtents;
        public float scaleFactor;
    }
}
