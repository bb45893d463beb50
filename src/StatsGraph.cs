using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatsGraph : MonoBehaviour
{
    public float lineWidth = 0.02f;

    //Scale of the graph.
    private const int xScale = 1754; // Based on gameview on stats page
    private const int yScale = 862; // Based on gameview on stats page

    /// <summary>
    /// Points are (index starting at 1, count). Empty data or a zero-length span draws nothing and
    /// leaves the old line.
    /// </summary>
    public void CreateGraph(List<Vector2> points, System.TimeSpan timeSpan, int maxYValue)
    {
        if (points.Count <= 0 || timeSpan.TotalSeconds <= 0)
        {
            return;
        }   // no need to do anything here if no data.

        // this can happen if start or end are DateTimes are not set.
        if (timeSpan.TotalHours == double.PositiveInfinity) {
            Debug.LogError("Number calculated too large to use.");
        }

        List<Vector3> points2 = new List<Vector3>();  // list to hold points in x/y scale

        //convert points to xy values scaled
        float xWidth = (float)xScale / (float)(points.Count);   // the width of a date on the axis
        // For 5 points each slot is 1754/5 = 350.8 wide, so point 1 sits at 175.4, the middle of
        // its slot.
        float xOffset = xWidth / 2; // offcet to line up with the axis
        
        // With maxYValue 50, a count of 25 sits at 431 of 862.
        float yScaleFac = (float) yScale / (float) maxYValue;   // scale of y axis

        // converting to xy scale
        foreach (Vector2 vec in points)
        {
            float x = xWidth * vec.x - xOffset;
            float y = yScaleFac * vec.y;
            Vector3 temp = new Vector3(x, y, 0);
            points2.Add(temp);
        }

        bool sorted = true;

        // Bubble sort by x so the line runs left to right.
        while (sorted) {
            // Sorting based on X - otherwise lines might fall off the edges
            bool swapped = false;
            
            for (int i = 1; i < points2.Count; i++) {
                if (points2[i - 1].x > points2[i].x) {
                    Vector3 temp = points2[i];
                    points2[i] = points2[i - 1];
                    points2[i - 1] = temp;
                    swapped = true;
                }
            }

            if (!swapped) {
                sorted = false;
            }
        }

        // Render the graph
        LineRenderer lr = GetComponent<LineRenderer>();
        lr.positionCount = points2.Count;
        // The line is drawn on the Forest sorting layer.
        lr.sortingLayerName = "Forest";
        lr.SetPositions(points2.ToArray());
    }
}

public class DataPoint
{
    public System.DateTime Start { get; set; }
    public System.DateTime End { get; set; }
}
