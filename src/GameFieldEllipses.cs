/*
 * Keeps one field ellipse sprite per added dispersion data set, in creation order, so the list
 * index is the club index. Show must run first because AddNewEllipse and DrawDispersionEllipse
 * read its settings, and Reset destroys every sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFieldEllipses : MonoBehaviour
{
    private readonly List<GameFieldEllipseView> _dispersionEllipses = new List<GameFieldEllipseView>();
    
    GameSettings _settings;

    public void Show(bool show, GameSettings gameSettings)
    {
        _settings = gameSettings;
        foreach (var e in _dispersionEllipses)
        {
            e.gameObject.SetActive(show);
        }
    }

    public void AddNewEllipse(ShotsDispersionData data)
    {
        // The new ellipse's index is the count before adding, and it starts visible only when
        // dispersion circles are enabled in the settings.
        _dispersionEllipses.Add(GameFieldEllipseView.Create(_dispersionEllipses.Count, data));
        _dispersionEllipses[_dispersionEllipses.Count - 1].gameObject.SetActive(_settings.DispersionCirclesEnabled);
    }

    public void DrawDispersionEllipse(int index, int clubColorIndex)
    {
        // Indices at or past the count are ignored silently.
        if (index + 1 > _dispersionEllipses.Count) return;
        _dispersionEllipses[index].DrawEllipse(_settings.IsDispersionDistanceTotal, clubColorIndex);
    }

    public void Reset()
    {
        foreach (var ellipse in _dispersionEllipses)
        {
            Destroy(ellipse.gameObject);
        }
        _dispersionEllipses.Clear();
    }
}
