using System;
using UnityEngine;

/// <summary>
/// Tells its listeners when its game object is enabled or disabled.
/// </summary>
public class MonoBehaviourEvent : MonoBehaviour
{
    public event Action onEnableEvent;

    public event Action onDisableEvent;

    private void OnEnable()
    {
        onEnableEvent?.Invoke();
    }

    private void OnDisable()
    {
        onDisableEvent?.Invoke();
    }
}
