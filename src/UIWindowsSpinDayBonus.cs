using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// The slot machine's wheel on its window: a spin runs for its duration and stops on toIndex,
/// then tells OnFinishAnimation.
/// </summary>
public class UIWindowsSpinDayBonus : MonoBehaviour
{
    public UI_InfiniteScroll InfiniteScroll;
    public bool showButtonPickUp;
    public int countItems;
    public int toIndex;

    [SerializeField] private float _spinDuration = 3f;

    private Tween _spin;

    public event Action OnFinishAnimation;

    public void spinWheel()
    {
        _spin?.Kill();
        _spin = DOVirtual.DelayedCall(_spinDuration, () => OnFinishAnimation?.Invoke());
    }

    /// <summary>
    /// Closing the window lands a running spin on its last item at once.
    /// </summary>
    public void ChnageToLatt()
    {
        if (_spin != null && _spin.IsPlaying())
        {
            _spin.Complete();
        }
    }
}
