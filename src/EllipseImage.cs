/*
 * Draws ellipses by setting shader properties on pooled copies of an Image prefab. Ellipse
 * parameters arrive in this RectTransform's local units and are converted to normalized values.
 * Images are created on demand, kept by slot index and hidden rather than destroyed. DrawEllipse
 * and DrawEllipses hide every slot first, while DrawEllipseWithIndex and HideEllipseWithIndex
 * touch a single slot. Static helpers derive a semi-axis from a point on an ellipse and an angle
 * from a direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EllipseImage : MonoBehaviour
{
    /// <summary>
    /// Slot-indexed pool of created images. It grows and never shrinks.
    /// </summary>
    private readonly List<Image> _activeEllipseImages = new List<Image>();

    [SerializeField] private GameObject _ellipseImagePrefab;

    private RectTransform _rTrans => transform as RectTransform;
    public float Width => _rTrans.rect.width;
    public float Height => _rTrans.rect.height;

    public void DrawEllipse(EllipseData ellipseData)
    {
        Clear();
        DrawEllipseInternal(ellipseData, -1);
    }

    public void DrawEllipses(IEnumerable<EllipseData> ellipseDatas)
    {
        Clear();
        
        var idx = 0;
        foreach (var ellipseData in ellipseDatas)
        {
            DrawEllipseInternal(ellipseData, idx);
            idx++;
        }
    }
    
    public void DrawEllipseWithIndex(int idx, int clubColorIndex, EllipseData ellipseData)
    {
        DrawEllipseInternal(ellipseData, idx);
    }

    public void HideEllipseWithIndex(int idx)
    {
        var image = idx >= 0 && _activeEllipseImages.Count > idx ? _activeEllipseImages[idx] : null;
        if (image != null)
        {
            image.enabled = false;
        }
    }

    private void DrawEllipseInternal(EllipseData data, int idx = -1)
    {
        Image image;
        // An index past the end grows the pool up to that index. A negative index means slot 0.
        if (idx < 0 || _activeEllipseImages.Count <= idx)
        {
            image = GetFreeEllipseImage(idx >= 0 ? idx : 0);
        }
        else
        {
            image = _activeEllipseImages[idx];
        }

        image.enabled = true;
        
        var mat = image.material;
        // Both semi-axes are divided by the width, so a width of 400 with EllipseA 100 gives 0.25.
        // The centre is offset from the rect centre and normalized per axis: 400x200 with
        // CenterPoint (40,-20) gives (0.6, 0.4).
        var eA = data.EllipseA / _rTrans.rect.width;
        var eB = data.EllipseB / _rTrans.rect.width;
        var ellipseCenter = new Vector2((_rTrans.rect.width * 0.5f + data.CenterPoint.x) / _rTrans.rect.width,
            (_rTrans.rect.height * 0.5f + data.CenterPoint.y) / _rTrans.rect.height);
        mat.SetVector("_TexSize", new Vector4(_rTrans.rect.width, _rTrans.rect.height));
        mat.SetFloat("_EllipseA", eA);
        mat.SetFloat("_EllipseB", eB);
        mat.SetFloat("_EllipseAngle", data.RotateAngle);
        mat.SetVector("_EllipseCenter", new Vector4(ellipseCenter.x, ellipseCenter.y));
        mat.SetColor("_EllipseColor", data.EllipseColor);
    }

    public void Clear()
    {
        foreach (var image in _activeEllipseImages)
        {
            image.enabled = false;
        }
    }
    
    private Image GetFreeEllipseImage(int idx)
    {
        while (_activeEllipseImages.Count <= idx)
        {
            CreateNewEllipse();
        }

        var img = _activeEllipseImages[idx];
        img.enabled = true;
        return img;
    }

    private void CreateNewEllipse()
    {
        // Each copy sits under the prefab's parent and gets its own material, so per-ellipse
        // parameters don't leak between images.
        var newInstance = Instantiate(_ellipseImagePrefab, _ellipseImagePrefab.transform.parent).GetComponent<Image>();
        var instanceMaterial = Instantiate(newInstance.material);
        newInstance.material = instanceMaterial;
        _activeEllipseImages.Add(newInstance);
        newInstance.enabled = true;
    }

    /// <summary>
    /// Solves the rotated-ellipse equation for semi-axis b, given point (x,y) on the ellipse,
    /// centre (h,k), rotation in degrees and semi-axis a. Example at angle 0, centre 0, a=2, point
    /// (1,1): part1=1, part2=0.75, b≈1.155. When the rotated x offset is at least a, part2 is zero
    /// or negative and the result is infinite or NaN.
    /// </summary>
    public static float CalcEllipseB(float x, float y, float h, float k, float angle, float ellipseA)
    {
        var radAngle = Mathf.Deg2Rad * angle;

        var part1 = (y - k) * Mathf.Cos(radAngle) - (x - h) * Mathf.Sin(radAngle);
        var part2 = 1 - Mathf.Pow(((x - h) * Mathf.Cos(radAngle) + (y - k) * Mathf.Sin(radAngle)) / ellipseA, 2);

        var r2 = Mathf.Pow(part1, 2) / part2;
        
        return Mathf.Sqrt(r2);
    }

    /// <summary>
    /// Returns the angle of the direction's line in degrees, folding opposite directions together:
    /// (1,1) and (-1,-1) both give 45, while (1,-1) and (-1,1) give 135. Axis cases fall to the
    /// last line, so (1,0) gives 0, (0,±1) gives 90 and (-1,0) gives 180.
    /// </summary>
    public static float CalculateAngle(Vector2 direction)
    {
        if (direction.x > 0 && direction.y > 0)
        {
            return Vector2.Angle(Vector2.right, direction.normalized);
        }
        if (direction.x < 0 && direction.y < 0)
        {
            return Vector2.Angle(Vector2.left, direction.normalized); 
        }
        if (direction.x > 0 && direction.y < 0)
        {
            return 180f - Vector2.Angle(Vector2.right, direction.normalized);
        }
        return 180f - Vector2.Angle(Vector2.left, direction.normalized); 
    }
}
