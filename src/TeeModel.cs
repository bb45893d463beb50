/*
 * Holds the tee's world position as a mutable Vector3 field.
 */
using UnityEngine;

public class TeeModel 
{
    public Vector3 TeePosition;
}
