/*
 * Places fourteen distance markers, seven on each side of a driving pin, at 50 to 350 units ahead
 * of it along z, offset sideways from the pin's x by a fixed distance. The forward distances
 * follow the metric setting of UnitsConverter: the numbers are used as metres when metric is on
 * and as yards (turned into metres) when it is off. The markers are placed again whenever the
 * units change, for as long as the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RangeMarkers : MonoBehaviour
{
    public int metersFromCenterLine = 15;

    /// <summary>
    /// Worked out once in OnEnable as metersFromCenterLine * 1.09361, so the default 15 gives about
    /// 16.40; this sideways offset does not change when the units do.
    /// </summary>
    private float tempMetersFromCenterLine;
    public GameObject drivingPin;

    public GameObject marker50L;
    public GameObject marker100L;
    public GameObject marker150L;

    public GameObject marker200L;
    public GameObject marker250L;
    public GameObject marker300L;
    public GameObject marker350L;
    public GameObject marker50R;
    public GameObject marker100R;
    public GameObject marker150R;

    public GameObject marker200R;
    public GameObject marker250R;
    public GameObject marker300R;
    public GameObject marker350R;

    const float METER_TO_YARD = 1.09361f;
    const float YARD_TO_METER = 0.9144f;

    void OnEnable()
    {
        // Subscribes before the first placement so that markers follow any later unit change;
        // OnDisable removes the handler so a disabled object is not moved.
        UnitsConverter.Instance.OnUnitsChanged += OnDistanceUnitsChanged;
        tempMetersFromCenterLine = metersFromCenterLine * METER_TO_YARD;
        OnDistanceUnitsChanged();
    }

    void OnDisable()
    {
        UnitsConverter.Instance.OnUnitsChanged -= OnDistanceUnitsChanged;
    }

    void OnDistanceUnitsChanged()
    {
        // marker50L keeps its own y, and every other left marker copies that y, so the whole left
        // row shares one height; the right row follows marker50R in the same way.
        marker50L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(50));
        marker100L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(100));
        marker150L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(150));

        marker200L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(200));
        marker250L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(250));
        marker300L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(300));
        marker350L.transform.position = new Vector3(drivingPin.transform.position.x - tempMetersFromCenterLine, marker50L.transform.position.y, drivingPin.transform.position.z + GetDistance(350));


        marker50R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(50));
        marker100R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(100));
        marker150R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(150));

        marker200R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(200));
        marker250R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(250));
        marker300R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(300));
        marker350R.transform.position = new Vector3(drivingPin.transform.position.x + tempMetersFromCenterLine, marker50R.transform.position.y, drivingPin.transform.position.z + GetDistance(350));
    }

    /// <summary>
    /// With metric on, 100 stays 100 world units; with it off, 100 yards becomes 100 * 0.9144 =
    /// 91.44, so the marker sits at a true 100-yard distance.
    /// </summary>
    float GetDistance(float distanceInMeters)
    {
        return UnitsConverter.Instance.IsMetricsEnabled ? distanceInMeters : distanceInMeters * YARD_TO_METER;
    }
}
