#if !UNITY_EDITOR || !UNITY_WEBGL
using System;

public class DelayedJob
{
    public float Delay;
    public Action MethodToCall;
}
#endif
