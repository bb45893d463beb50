/*
 * Hides part of _parent's children by an even stride, then can reactivate them all or destroy the
 * hidden ones.
 */
using UnityEngine;

public class GrassDivider : MonoBehaviour
{
    public Transform _parent;
    public int       _dividePercents;
    
    public void Divide () // Hide some part of trees, grass (Only in Editor!)
    {
        int go  = _parent.childCount;
        int cnt = (int)( (float)go / 100f * _dividePercents );
        // Example: 200 children at 25 percent give cnt 50 and n 4, so indices 0, 4, 8 stay active.
        int n   = go / cnt;

        for( int i = 0; i < go; i++ )
            _parent.GetChild( i ).gameObject.SetActive( i % n == 0 );
    }

    #region Recobery

    public void Back ()
    {
        int go = _parent.childCount;
        for( int i = 0; i < go; i++ )
            if( !_parent.GetChild( i ).gameObject.activeSelf )
                _parent.GetChild( i ).gameObject.SetActive( true );
    }

    public void Clear ()
    {
        int go = _parent.childCount;
        // Runs backwards so destroying a child does not shift the indices still to visit.
        for( int i = go - 1; i >= 0; i-- )
            if( !_parent.GetChild( i ).gameObject.activeSelf )
                DestroyImmediate( _parent.GetChild( i ).gameObject );
    }

    #endregion
}
