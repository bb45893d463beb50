/*
 * Gives a rest position's x offset from launch, scaled by 1.09361.
 */
using UnityEngine;

public class GolfFieldService
{
    public float GetOffline(Vector3 restPosition, Vector3 launchPosition)
    {
        return (restPosition.x - launchPosition.x) * 1.09361f;
    }
}
