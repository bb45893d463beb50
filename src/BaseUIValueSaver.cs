using UnityEngine;

/// <summary>
/// Keeps a UI control's value so a cancelled change can be rolled back: SaveValue remembers the
/// value, ReturnValue puts it back.
/// </summary>
public abstract class BaseUIValueSaver : MonoBehaviour
{
    public abstract void SaveValue();

    public abstract void ReturnValue();

    public abstract void GetBaseComponent();
}

/// <summary>
/// A saver for one control of type TComponent on the same object, holding a TValue.
/// </summary>
public abstract class BaseUIValueSaver<TComponent, TValue> : BaseUIValueSaver where TComponent : Component
{
    protected TComponent _uiComponent;
    protected TValue _savedValue;

    protected virtual void Awake()
    {
        GetBaseComponent();
    }

    public override void GetBaseComponent()
    {
        _uiComponent = GetComponent<TComponent>();
    }
}
