/*
 * Spawns a single green target prefab from Resources, lays it flat on the ground and places it
 * straight ahead of the driving pin at the requested distance. Both public creation paths end in
 * CreateGreenTarget and differ only in prefab and scale. The spawned object's
 * PracticeGreensTargetView is kept, so later position queries, ball checks and removal all go to
 * the most recent target. Creating does not remove the previous target, so callers remove it
 * first.
 */
using System;
using UnityEngine;

public class GreenTargetView : MonoBehaviour
{
    [SerializeField] private Transform _offlineSprite;
    [SerializeField] private GameObject _drivingPin;

    private const string PrefabsFolder = "TargetGreen";
    private const string Easy1Name = "TargetEasy1";
    private const string Easy2Name = "TargetEasy2";
    private const string Easy3Name = "TargetEasy3";
    private const string Med4Name = "TargetMed4";
    private const string Med5Name = "TargetMed5";
    private const string Med6Name = "TargetMed6";
    private const string Hard7Name = "TargetHard7";
    private const string Hard8Name = "TargetHard8";
    private const string Hard9Name = "TargetHard9";

    /// <summary>
    /// Extra scale factor for the skills-assessment target only.
    /// </summary>
    private const float BorderThicknessCoefficient = 1.0845f;

    private PracticeGreensTargetView _practiceTargetView;
    
    /// <summary>
    /// Always uses the Easy1 prefab, with a scale taken from the diameter. Diameter 10 gives 10 *
    /// 0.9144 * 1.0845 ≈ 9.917 on x and y, and z becomes 1.0845, since the whole vector is
    /// multiplied.
    /// </summary>
    public void CreateSkillsAssessmentTarget(int circleDiameter, float yardsDistance, ITargetHitResultReceiver hitResultReceiver)
    {
        var purposeScale = new Vector3(circleDiameter*0.9144f, circleDiameter*0.9144f, 1f) * BorderThicknessCoefficient;
        CreateGreenTarget(PracticeAreaFieldType.Easy1, yardsDistance, purposeScale, hitResultReceiver);
    }
    /// <summary>
    /// The scale comes from PracticeGreensController.GetFieldSize, so each field type has its own
    /// size.
    /// </summary>
    public void CreateTarget(PracticeAreaFieldType greenField, float yardsDistance, ITargetHitResultReceiver hitResultReceiver)
    {
        var size = PracticeGreensController.GetFieldSize(greenField);
        CreateGreenTarget(greenField, yardsDistance, size, hitResultReceiver);
    }

    /// <summary>
    /// Requires that a target has already been created.
    /// </summary>
    public Vector3 GetPosition() { return _practiceTargetView.transform.position; }

    private void CreateGreenTarget(PracticeAreaFieldType greenField, float distance, Vector3 size, ITargetHitResultReceiver hitResultReceiver)
    {
        // The spawn position here is replaced a few lines below.
        var targetGameObject = Instantiate(Resources.Load(GetPrefabNameFromType(greenField)), new Vector3(118f,0.05f, 60), Quaternion.identity) as GameObject;

        // The cast yields null when the instantiated object is not a GameObject, and that case
        // throws.
        if (targetGameObject == null)
        {
            throw new Exception("Target prefab not created");
        }

        // A 90° turn about x lays the prefab flat on the ground.
        targetGameObject.transform.eulerAngles  = new Vector3(90f,0,0);
        // Distance is in yards and is converted to metres, then measured forward along z from the
        // pin. For example, 100 yards puts the target 91.44 units ahead. The height of 0.01 keeps
        // it just above the ground.
        targetGameObject.transform.position     = new Vector3(_drivingPin.transform.position.x, 0.01f, _drivingPin.transform.position.z + distance*0.9144f);
        targetGameObject.transform.localScale   = size; 

        _practiceTargetView = targetGameObject.GetComponent<PracticeGreensTargetView>();
        _practiceTargetView.Init(hitResultReceiver);
    }

    /// <summary>
    /// Builds a Resources path such as "TargetGreen/TargetMed5" for Med2. The Med and Hard cases
    /// map to prefabs numbered 4 to 9, and any unlisted value falls back to TargetEasy1.
    /// </summary>
    private string GetPrefabNameFromType(PracticeAreaFieldType greenField)
    {
        var prefabName = Easy1Name;

        switch (greenField)
        {
            case PracticeAreaFieldType.Easy1:
                prefabName = Easy1Name;
                break;
            case PracticeAreaFieldType.Easy2:
                prefabName = Easy2Name;
                break;
            case PracticeAreaFieldType.Easy3:
                prefabName = Easy3Name;
                break;
            case PracticeAreaFieldType.Med1:
                prefabName = Med4Name;
                break;
            case PracticeAreaFieldType.Med2:
                prefabName = Med5Name;
                break;
            case PracticeAreaFieldType.Med3:
                prefabName = Med6Name;
                break;
            case PracticeAreaFieldType.Hard1:
                prefabName = Hard7Name;
                break;
            case PracticeAreaFieldType.Hard2:
                prefabName = Hard8Name;
                break;
            case PracticeAreaFieldType.Hard3:
                prefabName = Hard9Name;
                break;
        }

        return PrefabsFolder + '/' + prefabName;
    }

    /// <summary>
    /// Does nothing when no target has been created yet.
    /// </summary>
    public void RemoveTarget()
    {
        if (_practiceTargetView != null)
        {
            _practiceTargetView.Remove();
        }
    }

    /// <summary>
    /// Passes the ball to the current target, which reports hit or miss to the receiver given at
    /// creation.
    /// </summary>
    public void CheckBall(Transform ballTrans)
    {
        _practiceTargetView.CheckBall(ballTrans);
    }
}
