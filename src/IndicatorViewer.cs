using UnityEngine;

/// <summary>
/// The on-screen arrows that point at mission targets; hidden during the tutorial and in the
/// wardrobe.
/// </summary>
public class IndicatorViewer : MonoBehaviour
{
    private static IndicatorViewer _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static void ShowHide(bool show)
    {
        if (_instance != null)
        {
            _instance.gameObject.SetActive(show);
        }
    }
}
