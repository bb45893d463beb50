/*
 * Keeps one cloned graph curve per shot id, plus at most one replay curve, and shows a chosen set
 * of them on request. Initialize must run first: it creates the dictionary and subscribes
 * DeleteLineFor to the flight store's delete event, which OnDestroy removes again. CreateLineGraph
 * clones the template curve and renders the flight's trajectory, or a generated one when it has
 * none. DrawLines hides every stored curve, then either shows the replay curve alone or sorts
 * curves by shot id and shows a window of them, drawing the unselected ones gray.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LineGraphManager : MonoBehaviour
{
    [SerializeField]
    public GraphCurve lineGraph;

    private Dictionary<int, GraphCurve> lineGraphDict;
    private GraphCurve _replayCurve;

    private TracerManager _tracerManager;
    private FlightsModel _flightDataStorage;
    private CBallFlightManager _ballFlightManager;
    private bool _enableShotSelection;

    private int _minSelectedShotIdx;
    private int _maxSelectedShotIdx;


    private void OnDestroy()
    {
        if (_flightDataStorage != null)
            _flightDataStorage.OnFlightWasDeleted -= DeleteLineFor;
    }

    public void Initialize(bool enableShotSelection, TracerManager tracerManager, FlightsModel flightDataStorage, CBallFlightManager ballFlightManager)
    {
        lineGraphDict = new Dictionary<int, GraphCurve>();

        _tracerManager = tracerManager;
        _flightDataStorage = flightDataStorage;
        _ballFlightManager = ballFlightManager;
        _enableShotSelection = enableShotSelection;

        _flightDataStorage.OnFlightWasDeleted += DeleteLineFor;
    }

    public void CreateLineGraph(TFlightData flightData, bool isReplay)
    {
        // A non-replay shot id that already has a curve is ignored, so each id gets one curve;
        // replays always build a new one.
        if (isReplay == false && lineGraphDict.ContainsKey(flightData.esnShotId))
            return;

        // The clone shares the template's parent and copies its world position.
        GraphCurve temp = Instantiate(lineGraph.gameObject, lineGraph.transform.parent).GetComponent<GraphCurve>();
        temp.transform.position = lineGraph.transform.position;
        // A null or empty trajectory falls back to one generated by the ball flight manager.
        if (flightData.trajectory != null)
        {
            if (flightData.trajectory.Count > 0)
                temp.RenderLine(flightData.trajectory, false, 1f, 1f, true);
            else
            {
                IList<TFlightPoint> trajectory = _ballFlightManager.GenerateMissingTrajectory(flightData);
                temp.RenderLine(trajectory, false, 1f, 1f, true);
            }
        }
        else
        {
            IList<TFlightPoint> trajectory = _ballFlightManager.GenerateMissingTrajectory(flightData);
            temp.RenderLine(trajectory, false, 1f, 1f, true);
        }

        if (isReplay == false)
        {
            lineGraphDict.Add(flightData.esnShotId, temp);
            temp.gameObject.name = $"Graph_{flightData.esnShotId}";
        }
        else
        {
            // Only one replay curve is kept; the earlier one is destroyed before it is replaced.
            if (_replayCurve != null)
                ResetReplayCurve();

            _replayCurve = temp;
            _replayCurve.gameObject.name = $"Graph_Replay";
        }
    }

    public void DrawLines(int selectedShot)
    {
        // With no stored shots nothing is hidden or drawn, even when a replay curve exists.
        if (lineGraphDict.Count == 0)
            return;

        DisableAllLines();

        // A replay curve, when present, is the only curve shown.
        if (_replayCurve != null)
        {
            _replayCurve.RenderLine();
            _replayCurve.gameObject.SetActive(true);
            return;
        }

        int tracersAmount = _tracerManager.TracersAmount;
        // A tracer count of zero is treated as one, so the window is never empty.
        if (tracersAmount == 0)
            tracersAmount = 1;

        // Sorting by key makes list indices follow shot id order.
        var lineGraphList = lineGraphDict.ToList().OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
        if (_enableShotSelection)
            _tracerManager.CalulateMinMaxDisplayedTracers(tracersAmount, lineGraphList.Count, ref _minSelectedShotIdx, ref _maxSelectedShotIdx);
        else
        {
            // Shows the newest tracersAmount curves, e.g. 5 curves and 3 tracers give indices 2 to
            // 4; 10 tracers give 0 to 4.
            _maxSelectedShotIdx = lineGraphList.Count - 1;
            _minSelectedShotIdx = Mathf.Max(0, lineGraphList.Count - tracersAmount);
        }

        float currentZ = 20;
        float zOffset = 1;
        for (int i = _minSelectedShotIdx; i <= _maxSelectedShotIdx; i++)
        {
            GraphCurve graph = lineGraphList[i];

            // selectedShot is one-based: selectedShot 3 matches index 2.
            if (i == selectedShot - 1)
            {
                if (_replayCurve != null)
                    graph = _replayCurve;
                // The selected curve gets a depth past every other, e.g. with 5 curves it gets 25
                // while the rest get 20 to 24.
                graph.SetZDepth(currentZ + zOffset * lineGraphList.Count);
                graph.RenderLine();
            }
            else
            {
                graph.SetZDepth(currentZ + zOffset * i);

                IList<TFlightPoint> tracers = graph.FlightData;
                // Unselected curves are redrawn gray from their own flight data.
                graph.RenderLine(tracers, Color.gray, false, 1f, 1f, true, 350);
                graph.SetGraphColor(Color.gray, Color.gray, false);
            }
            graph.gameObject.SetActive(true);
        }
    }

    public void ResetReplayCurve()
    {
        if(_replayCurve != null)
            Destroy(_replayCurve.gameObject);
        _replayCurve = null;
    }

    public void DisableAllLines()
    {
        // Returns early when Initialize has not yet created the dictionary.
        if (lineGraphDict == null)
            return;

        foreach (var element in lineGraphDict.Values)
        {
            element.gameObject.SetActive(false);
        }
    }

    public void DeleteLineFor(TFlightData flightData)
    {
        if (lineGraphDict.ContainsKey(flightData.esnShotId))
            Destroy(lineGraphDict[flightData.esnShotId].gameObject);
        // Remove is harmless when the id has no curve.
        lineGraphDict.Remove(flightData.esnShotId);
    }

    public void DeleteLines()
    {
        if (lineGraphDict == null)
            return;

        foreach (var element in lineGraphDict.Values)
        {
            Destroy(element.gameObject);
        }
        // Clearing lets the same shot ids be created again later.
        lineGraphDict.Clear();
    }
}
