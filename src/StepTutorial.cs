/*
 * Reports a tutorial step to analytics: a cancel when skip is set, otherwise completion of step.
 * Services are fetched on first use.
 */
using Game;
using Mirror;
using UnityEngine;

public class StepTutorial : MonoBehaviour
{
    private IServices _services;
    public int step;
    public bool skip;

    public void Step()
    {
        Debug.Log("STEP: " + step);
        if (_services == null)
            _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();

        if (skip)
            _services.GetService<IGameAnalytics>().TutorialCanceled();
        else
            _services.GetService<IGameAnalytics>().TutorialComplete(step);
    }
}
