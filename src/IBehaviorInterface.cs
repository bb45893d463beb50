using UnityEngine;

/// <summary>
/// Base of the golf camera's behaviours: each one moves the camera transform every frame around
/// its target ball. The follow and look-at settings are shared by all of them.
/// </summary>
public abstract class IBehaviorInterface
{
    protected Transform m_cameraTransform;
    protected CBall targetBall;
    protected FlightsModel flightDataStorage;

    protected bool m_lookAtTarget;
    /// <summary>
    /// Distance kept from the ball, in metres.
    /// </summary>
    protected float m_followRadius = 5f;
    protected float m_followRate = 1f;
    /// <summary>
    /// Height kept above the ball, in metres.
    /// </summary>
    protected float m_followHeight = 2f;
    protected float m_followHeightRate = 1f;
    protected float m_transitionAcceleration = 1f;
    protected float m_lookAtRate = 2f;

    protected IBehaviorInterface(Transform cameraTransform)
    {
        m_cameraTransform = cameraTransform;
    }

    public abstract void Init(CBall targetBall, FlightsModel model);

    public abstract void CameraUpdate();

    internal void SetLookAtTarget(bool lookAtTarget)
    {
        m_lookAtTarget = lookAtTarget;
    }
}
