/*
 * Draws each club's shot-dispersion ellipse on a top-down field image. Data sets are added with
 * AddData, and their list position is the club index that later calls use. DrawDispersionEllipse
 * turns a stored ellipse into pixel size, center and angle. It treats the image height as the
 * MaxDistance range and takes carry or total figures from the settings passed to Show. Show must
 * run before any draw, because GetEllipseData reads those settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class DispersionCirclesOverheadView : MonoBehaviour
{
    [SerializeField] EllipseImage _ellipse;
    
    const int MaxDistance = 350; //yds
    const float BallStartingPositionX = 118.5399f;
    
    readonly List<ShotsDispersionData> _dispersionCirclesDataList = new List<ShotsDispersionData>();

    /// <summary>
    /// Pixels per distance unit: the full image height spans MaxDistance, so a 700-pixel height
    /// gives 700 / 350 = 2.
    /// </summary>
    float _yardsToPixelsKoef => _ellipse.Height / MaxDistance;

    GameSettings _settings;

    public void Show(bool show, GameSettings settings)
    {
        _settings = settings;
        _ellipse.gameObject.SetActive(show);
    }

    /// <summary>
    /// List.Contains skips a data set that is already stored, so indices follow the order in which
    /// distinct sets arrive.
    /// </summary>
    public void AddData(ShotsDispersionData data)
    {
        if (!_dispersionCirclesDataList.Contains(data))
        {
            _dispersionCirclesDataList.Add(data);
        }
    }

    public void DrawDispersionEllipse(int clubIndex, int clubColorIndex)
    {
        // An index past the end is ignored; with 3 stored sets, index 3 gives 3 + 1 > 3 and
        // returns.
        if (clubIndex + 1 > _dispersionCirclesDataList.Count) return;
        
        if (!_dispersionCirclesDataList[clubIndex].IsDispersionAvailable)
        {
            _ellipse.HideEllipseWithIndex(clubIndex);
            return;
        }
        
        _ellipse.DrawEllipseWithIndex(clubIndex, clubColorIndex, GetEllipseData(clubIndex, clubColorIndex));
        
        Show(true, _settings);
    }

    public void Reset()
    {
        _dispersionCirclesDataList.Clear();
        _ellipse.Clear();
    }

    EllipseData GetEllipseData(int clubIndex, int clubColorIndex)
    {
        var m = _dispersionCirclesDataList[clubIndex];
        bool totalDistance = _settings.IsDispersionDistanceTotal;

        // The ball's start offset is converted to yards and subtracted from x only, so the
        // horizontal position is measured from the ball.
        var centerPoint = (totalDistance ? m.EllipseTotalCenterPoint : m.EllipseCarryCenterPoint) - new Vector2(UnitsConverter.Instance.ConvertToYards(BallStartingPositionX), 0);
        
        // Both coordinates go through GetDistance, the same conversion applied to the semi-axes
        // below, so center and size stay in one unit before scaling to pixels.
        centerPoint = new Vector2(UnitsConverter.Instance.GetDistance(centerPoint.x), UnitsConverter.Instance.GetDistance(centerPoint.y));
        
        // After scaling, y moves down by half the image height, so a converted distance of 0 lands
        // at -Height/2 and MaxDistance at +Height/2.
        centerPoint = centerPoint * _yardsToPixelsKoef - new Vector2(0, _ellipse.Height * 0.5f);
        float a = (totalDistance ? UnitsConverter.Instance.GetDistance(m.EllipseTotalAYards) : UnitsConverter.Instance.GetDistance(m.EllipseCarryAYards)) * _yardsToPixelsKoef;
        float b = (totalDistance ? UnitsConverter.Instance.GetDistance(m.EllipseTotalBYards) : UnitsConverter.Instance.GetDistance(m.EllipseCarryBYards)) * _yardsToPixelsKoef;
        // The stored angle is mirrored, so 30 becomes 330.
        float angle = 360f - (totalDistance ? m.EllipseTotalAngle : m.EllipseCarryAngle);
        Color clubColor = Club.GetClubColorByIndex(clubColorIndex);

        var ellipseData = new EllipseData(a, b, angle, centerPoint);
        // The fill uses the club color at 20% opacity.
        ellipseData.SetEllipseColor(new Color(clubColor.r, clubColor.g, clubColor.b, 0.2f));
        return ellipseData;
    }
}
