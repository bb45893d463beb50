/*
 * Holds an ellipse's A and B values, rotation angle and center point as fields fixed at
 * construction, plus a color that any caller can replace later.
 */
using UnityEngine;

public class EllipseData
{
    public readonly float EllipseA;
    public readonly float EllipseB;
    public readonly float RotateAngle;
    public readonly Vector2 CenterPoint;

    private static Color defaultEllipseColor = new Color(0, 0, 1, 0.1f);
    public Color EllipseColor { get; private set; }

    public EllipseData(float a, float b, float angle, Vector2 center)
    {
        EllipseA = a;
        EllipseB = b;
        RotateAngle = angle;
        CenterPoint = center;
        // Every new instance starts with the shared default, a blue at 0.1 alpha.
        EllipseColor = defaultEllipseColor;
    }

    public void SetEllipseColor(Color color)
    {
        EllipseColor = color;
    }
}
