// Stand-in for the unified-container inspector helper: a serializable holder of an asset reference
// that is read back as an interface type (Result).
using System;
using UnityEngine;

[Serializable]
public abstract class IUnifiedContainer<TResult> where TResult : class
{
    [SerializeField] private UnityEngine.Object _object;

    public TResult Result
    {
        get => _object as TResult;
        set => _object = value as UnityEngine.Object;
    }
}
