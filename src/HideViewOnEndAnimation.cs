/*
 * Hides the view of the linked ViewModelBinding when OnEndAnimation is invoked. Start only logs a
 * warning if the binding or its model is missing.
 */
using UnityEngine;
using EVLAVIK;

public class HideViewOnEndAnimation : MonoBehaviour {

    public ViewModelBinding viewModelBinding;

    // Use this for initialization
    void Start () {

        if (viewModelBinding == null || viewModelBinding.model == null)
        {
            Debug.LogWarning("Hide view event binding failed! the viewModelBinding model is null" + this.name);
            return;
        }
    }
	

    public void OnEndAnimation()
    {
        viewModelBinding.view.Hide();
    }
}
