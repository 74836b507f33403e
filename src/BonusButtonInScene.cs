/*
 * Scene button that opens the quarter bonus box through the gameplay UI service, swaps between
 * lock and unlock icons, and shows a countdown. Open needs services delivered by OnInitAllServices
 * first.
 */
using Game;
using TMPro;
using UnityEngine;

public class BonusButtonInScene : MonoBehaviour
{
    private IServices _services;
    public TextMeshPro timer;
    public GameObject UnlockIcon;
    public GameObject lockIcon;

    private void OnEnable()
    {
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
    }
    
    private void OnDisable()
    {
        ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }
    private void OnInitAllServices(IServices services)
    {
        _services = services;
    }

    public void Open()
    {
        _services.GetService<IUIGameplayController>().ShowQuarterBonusBox();
    }

    public void Lock(bool value)
    {
        if (value)
        {
            UnlockIcon.SetActive(false);
            lockIcon.SetActive(true);
        }
        else
        {
            UnlockIcon.SetActive(true);
            lockIcon.SetActive(false);
        }
    }

    public void SetTimer(int second)
    {
        // Seconds become mm:ss: 125 gives minutes 2 and seconds 5, shown as 02:05. Minutes are not
        // capped at 59.
        int minutes = Mathf.FloorToInt(second / 60F);
        int seconds = Mathf.FloorToInt(second - minutes * 60);
        timer.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
}
