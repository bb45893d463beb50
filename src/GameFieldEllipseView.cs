/*
 * Places one club's dispersion ellipse as a sprite on the 3D field. Create instantiates the
 * prefab, and Init hides it with zero scale. DrawEllipse then sizes, turns and places it from the
 * carry or total figures, converting yards to meters with 0.9144 and then applying ScaleFactor.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class GameFieldEllipseView : MonoBehaviour
{

    private const float ScaleFactor = 0.1f;
    private const float HeightOffset = 0.02f;

    private  Vector3 PinInitPos = new Vector3 (0, 0.01f, 0);

    private int _clubIndex;
    private ShotsDispersionData _shotsDispersionData;

    
    /// <summary>
    /// The colorIndex argument is stored as the club index, which is later used only for sorting
    /// order.
    /// </summary>
    public static GameFieldEllipseView Create(int colorIndex, ShotsDispersionData data)
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/GameFieldEllipse");
        GameFieldEllipseView gpv = Instantiate(go).GetComponent<GameFieldEllipseView>();
        gpv.Init(colorIndex, data);
        return gpv;
    }

    private void Init(int clubIndex, ShotsDispersionData data)
    {
        _shotsDispersionData = data;
        _clubIndex = clubIndex;
        // Zero scale keeps the new sprite invisible until DrawEllipse gives it a size.
        transform.localScale = Vector3.zero;
    }

    public void DrawEllipse(bool isTotal, int clubColorIndex)
    {
        var tr = transform;

        // With fewer than three shots, for example 2, the sprite collapses to zero scale and no
        // ellipse shows.
        if (_shotsDispersionData.ShotsCount < 3)
        {
            tr.localScale = Vector3.zero;
            return;
        }

        // Semi-axes are doubled to full axes, turned into meters and scaled: a 10-yard semi-axis
        // gives 10 × 2 × 0.1 × 0.9144 = 1.8288.
        tr.localScale = new Vector3((isTotal
        ? _shotsDispersionData.EllipseTotalAYards * 2f * ScaleFactor * 0.9144f
        : _shotsDispersionData.EllipseCarryAYards * 2f * ScaleFactor * 0.9144f),
        (isTotal
        ? _shotsDispersionData.EllipseTotalBYards * 2f * ScaleFactor * 0.9144f
        : _shotsDispersionData.EllipseCarryBYards * 2f * ScaleFactor * 0.9144f), 1f);

        // Only the y rotation is replaced, and the existing x and z angles are kept.
        tr.localRotation = Quaternion.Euler(tr.localRotation.eulerAngles.x,
            isTotal ? _shotsDispersionData.EllipseTotalAngle : _shotsDispersionData.EllipseCarryAngle,
            tr.localRotation.eulerAngles.z);

        // The ellipse center's 2D y maps to world z, and the height is fixed at 0.01 + 0.02 =
        // 0.03.
        tr.position = new Vector3(
            PinInitPos.x + (isTotal ? _shotsDispersionData.EllipseTotalCenterPoint.x : _shotsDispersionData.EllipseCarryCenterPoint.x) * 0.9144f,
            PinInitPos.y + HeightOffset,
            PinInitPos.z + (isTotal ? _shotsDispersionData.EllipseTotalCenterPoint.y : _shotsDispersionData.EllipseCarryCenterPoint.y) * 0.9144f);

        GetComponent<SpriteRenderer>().color = Club.GetClubColorByIndex(clubColorIndex);

        // Club 0 sorts at -500 and club 1 at -499, so later clubs draw over earlier ones.
        GetComponent<SpriteRenderer>().sortingOrder = _clubIndex - 500;

    }
}
