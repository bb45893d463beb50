using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// One shot's trajectory drawn as a line: downrange distance (z) across, height (y) up, or the
/// side offset (x) up for a top-view graph. With a full-scale distance, that distance spans the
/// graph's width; without one, points are drawn in trajectory units. The scales stretch each axis.
/// </summary>
public class GraphCurve : MonoBehaviour
{
    [SerializeField]
    private UILineRenderer _line;

    [SerializeField]
    private bool _isTopView;

    /// <summary>
    /// The line's colour as set up in the scene; RenderLine() and the no-colour overload use it.
    /// </summary>
    private Color _ownColor;
    private Color _color;
    private Color _selectedColor;
    private float _scaleX = 1f;
    private float _scaleY = 1f;
    private int _fullScaleDistance;

    public IList<TFlightPoint> FlightData { get; private set; }

    private void Awake()
    {
        _ownColor = _line.color;
    }

    /// <summary>
    /// Draws the last trajectory again in the line's own colour.
    /// </summary>
    public void RenderLine()
    {
        SetGraphColor(_ownColor, _ownColor, false);
        Draw();
    }

    public void RenderLine(IList<TFlightPoint> flightData, bool selected, float scaleX, float scaleY, bool visible)
    {
        RenderLine(flightData, _ownColor, selected, scaleX, scaleY, visible, 0);
    }

    public void RenderLine(IList<TFlightPoint> flightData, Color color, bool selected, float scaleX, float scaleY, bool visible, int fullScaleDistance)
    {
        FlightData = flightData;
        _scaleX = scaleX;
        _scaleY = scaleY;
        _fullScaleDistance = fullScaleDistance;
        SetGraphColor(color, color, selected);
        Draw();
        gameObject.SetActive(visible);
    }

    public void SetZDepth(float z)
    {
        var position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    public void SetGraphColor(Color color, Color selectedColor, bool selected)
    {
        _color = color;
        _selectedColor = selectedColor;
        SetSelected(selected);
    }

    /// <summary>
    /// A selected curve takes its selected colour and is drawn above its siblings.
    /// </summary>
    public void SetSelected(bool selected)
    {
        _line.color = selected ? _selectedColor : _color;
        if (selected)
        {
            transform.SetAsLastSibling();
        }
    }

    private void Draw()
    {
        if (FlightData == null)
        {
            _line.Points = new Vector2[0];
            return;
        }

        float unit = 1f;
        var rectTransform = GetComponent<RectTransform>();
        if (_fullScaleDistance > 0 && rectTransform != null)
        {
            unit = rectTransform.rect.width / _fullScaleDistance;
        }

        _line.Points = FlightData
            .Select(point => new Vector2(point.location.z * unit * _scaleX, (_isTopView ? point.location.x : point.location.y) * unit * _scaleY))
            .ToArray();
    }
}
