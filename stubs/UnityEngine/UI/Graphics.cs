// Stand-in of UnityEngine.UI graphics: Graphic, MaskableGraphic, Text, Image, RawImage (Unity engine stand-in).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultGraphicMaterial;
        private Color graphicColor = Color.white;
        private Material graphicMaterial;
        internal Color rendererColor = Color.white;

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        public virtual Material material
        {
            get { return graphicMaterial != null ? graphicMaterial : DefaultMaterial; }
            set { graphicMaterial = value; }
        }

        private static Material DefaultMaterial
        {
            get
            {
                if (defaultGraphicMaterial == null)
                {
                    try
                    {
                        defaultGraphicMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
                        defaultGraphicMaterial.name = "Default UI Material";
                    }
                    catch (MissingMethodException)
                    {
                    }
                }
                return defaultGraphicMaterial;
            }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Empty here; in Unity this marks the material for rebuilding.
        /// </summary>
        public virtual void SetMaterialDirty()
        {
        }

        /// <summary>
        /// Sets the colour at once, ignoring duration and ignoreTimeScale; Unity tweens the
        /// CanvasRenderer colour over the duration.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            rendererColor = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, rendererColor.a);
        }

        /// <summary>
        /// Also instant here, unlike Unity's alpha tween.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            rendererColor = new Color(rendererColor.r, rendererColor.g, rendererColor.b, alpha);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string textValue = string.Empty;
        private TextGenerator generator;

        public virtual string text
        {
            get { return textValue; }
            set { textValue = string.IsNullOrEmpty(value) ? string.Empty : value; }
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public bool resizeTextForBestFit { get; set; }

        public int resizeTextMinSize { get; set; } = 10;

        public int resizeTextMaxSize { get; set; } = 40;

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (generator == null)
                    generator = new TextGenerator();
                // Under best fit this stub reports the maximum size, where Unity reports the size
                // it measured when generating the text.
                generator.fontSizeUsedForBestFit = resizeTextForBestFit ? resizeTextMaxSize : fontSize;
                return generator;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = font,
                color = color,
                fontSize = fontSize,
                resizeTextForBestFit = resizeTextForBestFit,
                resizeTextMinSize = resizeTextMinSize,
                resizeTextMaxSize = resizeTextMaxSize,
                generationExtents = extents,
                scaleFactor = 1f
            };
        }
    }

    public class Image : MaskableGraphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Math.Clamp(value, 0f, 1f); }
        }

        public bool fillClockwise { get; set; } = true;

        public int fillOrigin { get; set; }

        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
