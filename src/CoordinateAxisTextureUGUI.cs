/*
 * Draws anti-aliased circular arcs into a RawImage texture, one arc per axis distance, centred so
 * that the minimum distance falls on the texture's near edge. DrawTexture stores the parameters,
 * sizes a transparent pixel buffer and hands GenerateAxisColors to ThreadingUtilities.Run, whose
 * completion callback only raises a flag. Update polls that flag, copies the buffer into a new
 * Texture2D and assigns it. The _generatingStarted guard makes later DrawTexture calls do nothing
 * until Update has taken the finished buffer.
 */
using Utilities;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class CoordinateAxisTextureUGUI : MonoBehaviour
{
    private int _sizeX;
    private int _sizeY;

    private int _minDistance;
    private int _maxDistance;
    private int[] _axisDistances;
    private AxisDirection _direction;

    private Color _axisColor;

    private RawImage _rawImage;
    private Texture2D _texture;

    private Color[] _generatedColors;
    /// <summary>
    /// Set by the Run completion callback and read and cleared by Update.
    /// </summary>
    private volatile bool _isTextureGenerated;
    private bool _generatingStarted;

    /// <summary>
    /// Pixels per distance unit along the axis direction.
    /// </summary>
    private float _distanceToPixelsKoef;

    private int _circleCenterX;
    private int _circleCenterY;

    private int _thickness;

    void Awake()
    {
        _rawImage = GetComponent<RawImage>();
    }

    void Update()
    {
        if (_isTextureGenerated)
        {
            // Detaches and unloads the previous texture before the replacement is built.
            CleanUp();

            _texture = new Texture2D(_sizeX, _sizeY, TextureFormat.ARGB32, true);
            _texture.SetPixels(_generatedColors);
            _texture.Apply();
        
            _rawImage.texture = _texture;

            // Resetting both flags here is what allows the next DrawTexture call to proceed.
            _generatingStarted = false;
            _isTextureGenerated = false;
        }
    }

    public void CleanUp()
    {
        if (_rawImage != null)
        {
            _rawImage.texture = null;
        }
        _texture = null;
        // Lets Unity free the texture that was just detached and dereferenced.
        Resources.UnloadUnusedAssets();
    }

    public void DrawTexture(int texSizeX, int texSizeY, int minDistance, int maxDistance, int[] axisDistances,
        AxisDirection direction, Color axisColor, int thickness = 1)
    {
        if(_generatingStarted) return;
        _generatingStarted = true;

        _sizeX = texSizeX;
        _sizeY = texSizeY;

        _minDistance = minDistance;
        _maxDistance = maxDistance;
        _axisDistances = axisDistances;
        _direction = direction;
        _axisColor = axisColor;
        _thickness = thickness;

        // Example: min 10, max 110, horizontal width 200 gives 2 pixels per unit.
        _distanceToPixelsKoef = direction == AxisDirection.Horizontal
            ? _sizeX / (float)(_maxDistance - _minDistance)
            : _sizeY / (float)(_maxDistance - _minDistance);

        // When the last axis distance equals the maximum, the size grows by one unit's worth of
        // pixels so that arc is not cut off at the edge.
        if (_maxDistance == _axisDistances[_axisDistances.Length - 1])
        {
            if (direction == AxisDirection.Horizontal)
            {
                _sizeX += Mathf.RoundToInt(_distanceToPixelsKoef);
            }
            else
            {
                _sizeY += Mathf.RoundToInt(_distanceToPixelsKoef);
            }
        }
        _generatedColors = new Color[_sizeX * _sizeY];
        for (int i = 0; i < _generatedColors.Length; i++)
        {
            // Transparent white, so SetPixel's alpha comparison accepts any visible axis colour.
            _generatedColors[i] = new Color(1, 1, 1, 0);
        }

        ThreadingUtilities.Run(GenerateAxisColors, () => { _isTextureGenerated = true; }, ex =>
        {
            AppLog.LogException(ex);
        });
    }

    private void GenerateAxisColors()
    {
        CalculateCenter();
        for (int i = 0; i < _axisDistances.Length; i++)
        {
            // The second argument runs from 0 for the first distance to 1 for the last, and
            // shortens the arc drawn for later distances.
            DrawCircle(_axisDistances[i], i / (float)(_axisDistances.Length - 1));
        }
    }

    private void CalculateCenter()
    {
        switch (_direction)
        {
            case AxisDirection.Horizontal:
            {
                // Negative offset, so distance minDistance lands on pixel 0. Example: min 10 at 2
                // px per unit gives centre -20, and distance 50 maps to x = -20 + 100 = 80.
                _circleCenterX = -Mathf.FloorToInt(_minDistance * _distanceToPixelsKoef);
                _circleCenterY = _sizeY / 2;
                break;
            }
            case AxisDirection.Vertical:
            {
                _circleCenterX = _sizeX / 2;
                _circleCenterY = -Mathf.FloorToInt(_minDistance * _distanceToPixelsKoef);
                break;
            }
        }
    }
  
    private void DrawCircle(int radius, float radiusStep)
    {
        radius = Mathf.RoundToInt(radius * _distanceToPixelsKoef);

        for (int i = 0; i < _thickness; i++)
        {
            // Passes alternate outward and inward: i = 0, 1, 2, 3 draw radius, radius-1, radius+1,
            // radius-2.
            int parity = i % 2;

            int thiknessStepsCount = Mathf.FloorToInt(i / 2f) + parity; 
            int currentRadius = parity == 0 ? radius + thiknessStepsCount : radius - thiknessStepsCount;

            float romb = currentRadius * currentRadius;

            // round(r²/√(2r²)) = round(r/√2), the offset of the 45° point. For r = 100 this is 71.
            int step = Mathf.RoundToInt(romb / Mathf.Sqrt(romb + romb));

            float aspect = _direction == AxisDirection.Vertical
                ? _sizeY / (float)_sizeX
                : _sizeX / (float)_sizeY;

            // With aspect 2 and radiusStep 0.5 the divisor is 1.8, so 71 becomes 39.
            step = (int) (step / (0.8f + aspect * radiusStep));

            if (_direction == AxisDirection.Vertical)
            {
                for (int u = 0; u <= step; u++)
                {
                    // Offset across the axis for this position along the arc, from v² = r² − u².
                    float v = currentRadius * Mathf.Sqrt(1 - (u * u) / romb);

                    int z = Mathf.FloorToInt(v);
                    // The fractional part of v splits the alpha between the two neighbouring
                    // pixels, so each of them shows partial coverage.
                    float ff = (v - Mathf.Floor(v)) * _axisColor.a;

                    Color color1 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, ff);
                    Color color2 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, _axisColor.a - ff);

                    SetPixel4(u, z, color2);
                    SetPixel4(u, z + 1, color1);
                }
            }
            if (_direction == AxisDirection.Horizontal)
            {
                for (int z = 0; z <= step; z++)
                {
                    float v = currentRadius * Mathf.Sqrt(1 - (z * z) / romb);

                    int u = Mathf.FloorToInt(v);
                    float ff = (v - Mathf.Floor(v)) * _axisColor.a;

                    Color color1 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, ff);
                    Color color2 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, _axisColor.a - ff);

                    SetPixel4(u, z, color2);
                    SetPixel4(u + 1, z, color1);
                }
            }
        }
    }

    private void SetPixel(int x, int y, Color color)
    {
        if (x < 0 || y < 0 || x >= _sizeX || y >= _sizeY)
        {
            return;
        }

        int i = x + y * _sizeX;
        if (i > 0 && i < _generatedColors.Length - 1)
        {
            Color arrColor = _generatedColors[i];
            // A pixel only takes a colour with higher alpha, so overlapping arcs keep their
            // strongest coverage.
            if (color.a > arrColor.a)
            {
                _generatedColors[i] = color;
            }
        }
    }

    private void SetPixel4(int deltaX, int deltaY, Color color)
    {
        // Vertical arcs mirror across the centre's x, and horizontal arcs mirror across its y.
        if (_direction == AxisDirection.Vertical)
        {
            int cx = _circleCenterX + deltaX;
            int cy = _circleCenterY + deltaY;
            SetPixel(cx, cy, color);

            cx = _circleCenterX - deltaX;
            cy = _circleCenterY + deltaY;
            SetPixel(cx, cy, color);
        }

        if (_direction == AxisDirection.Horizontal)
        {
            int cx = _circleCenterX + deltaX;
            int cy = _circleCenterY + deltaY;
            SetPixel(cx, cy, color);

            cx = _circleCenterX + deltaX;
            cy = _circleCenterY - deltaY;
            SetPixel(cx, cy, color);
        }
    }

    public enum AxisDirection
    {
        Horizontal,
        Vertical
    }
}
