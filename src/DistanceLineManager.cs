/*
 * Draws a measuring line from this object toward lookAtTarget: two arrow ends with a stretched
 * square between them, whose texture scrolls every physics step to make a marching effect. SetUp
 * must run before Present, because it creates the second arrow as a sibling of the first and
 * caches the square material that Present rescales. SoftAttach stores an anchor and offset so that
 * ReAttach can later move the line back onto it.
 */
using UnityEngine;

public class DistanceLineManager : MonoBehaviour
{
    public GameObject arrow;
    public GameObject square;
    public GameObject lookAtTarget;
    private GameObject arrow2;

    private float lineWidth = 0.8f;
    private float segmentDepth = 1f;
    private float tractorOffset_MPS = 0.45f;

    private GameObject lastAttachee;
    private Vector3 lastAttacheeOffset;

    private float tractorMarching = 0.0f;
    private Material squareMaterial;



    private Renderer _render;
    private Renderer Render
    {
        get
        {
            if (_render == null && square != null)
            {
                _render = square.GetComponent<Renderer>();
            }
            return _render;
        }
    }

    void FixedUpdate()
    {
        // update marching ants
        float tractorDelta = tractorOffset_MPS * Time.deltaTime;
        // The offset drops by 0.45 per second, so the texture keeps scrolling; the value is never
        // wrapped.
        tractorMarching -= tractorDelta;
        Render.material.SetTextureOffset("_MainTex", new Vector2(1f, tractorMarching));
    }

    public void SetUp()
    {
        arrow2 = InstantiateToParent(arrow, arrow.transform.parent.gameObject);
        // The copy's yaw is fixed at 180 in its parent's space, while X and Z are taken from the
        // original's world angles.
        arrow2.transform.localEulerAngles = new Vector3(arrow.transform.eulerAngles.x, 180f, arrow.transform.eulerAngles.z);

        squareMaterial = square.GetComponent<Renderer>().material;

        // initially hide these tractors until they are needed
        arrow.SetActive(false);
        arrow2.SetActive(false);
        square.SetActive(false);
    }

    GameObject InstantiateToParent(GameObject prefab, GameObject parent)
    {
        GameObject instantiated = Instantiate(prefab) as GameObject;
        instantiated.transform.parent = parent.transform;
        instantiated.transform.localPosition = Vector3.zero;
        return instantiated;
    }
    public void Present()
    {
        gameObject.transform.LookAt(lookAtTarget.transform);

        arrow2.transform.localPosition = Vector3.zero;

        float distanceToTarget = Mathf.Abs((lookAtTarget.transform.position - arrow2.transform.position).magnitude);

        // set size of square tractor that connects the anchors
        arrow.transform.localScale = new Vector3(lineWidth, 1, 1);
        arrow2.transform.localScale = new Vector3(lineWidth, 1, 1);
        // Example: a target 10 units away puts the far arrow at z 9.5 and the square's centre at z
        // 5; with both arrows at Y scale 1, the square is 10 - 2 = 8 long and its texture repeats
        // 8 times along it.
        arrow2.transform.localPosition = new Vector3(0, 0.01f, (distanceToTarget) - (segmentDepth / 2));
        square.transform.localPosition = new Vector3(0, 0.01f, distanceToTarget / 2);

        float squareDistance = distanceToTarget - ((arrow.transform.localScale.y) + (arrow2.transform.localScale.y));
        square.transform.localScale = new Vector3(lineWidth, squareDistance, 1);
        squareMaterial.SetTextureScale("_MainTex", new Vector2(1, squareDistance)); // texture to match square size

        gameObject.SetActive(true);
        arrow.SetActive(true);
        arrow2.SetActive(true);
        square.SetActive(true);
    }

    public void SoftAttach(GameObject attachee, Vector3 offset)
    {
        lastAttachee = attachee;
        lastAttacheeOffset = offset;
        ReAttach();
    }

    public void ReAttach()
    {
        if (lastAttachee != null)
        {
            // Parenting briefly to the anchor applies the offset in the anchor's local space;
            // transform.root has no parent, so the last step unparents the line while keeping the
            // world position just set.
            transform.parent = lastAttachee.transform;
            transform.localPosition = Vector3.zero + lastAttacheeOffset;
            transform.parent = transform.root.parent;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        arrow.SetActive(false);
        // arrow2 exists only after SetUp, so this check lets Hide run before it.
        if (arrow2 != null)
        {
            arrow2.SetActive(false);
        }

        square.SetActive(false);
    }
}
