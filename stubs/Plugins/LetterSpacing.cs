// Stand-in of LetterSpacing (store asset, not available here): a text effect component that only stores its spacing.
using UnityEngine;

public class LetterSpacing : MonoBehaviour
{
    public float spacing;
}
