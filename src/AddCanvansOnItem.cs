/*
 * Gives its GameObject its own canvas that overrides parent sorting, sits on the "UI" sorting
 * layer at sortingOrder, and optionally gets a GraphicRaycaster so its graphics take clicks. Start
 * builds it when addOnStart is set. DisableCanvas destroys both components and EnableCanvas
 * rebuilds them, with _canvas marking whether a canvas exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddCanvansOnItem : MonoBehaviour {

    public int sortingOrder = 100;
    public bool addOnStart = true;
    public bool addRaycast = true;
    
    private Canvas _canvas;
    private GraphicRaycaster _graphicRaycaster;

    void Start()
    {
        if (!addOnStart)
            return;
        _canvas = gameObject.AddComponent<Canvas>();
        if (addRaycast)
            _graphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
        _canvas.overrideSorting = true;
        _canvas.sortingLayerName = "UI";
        _canvas.sortingOrder = sortingOrder;
    }

    public void DisableEnableCanvas(bool value)
    {
        if (value)
            EnableCanvas();
        else
            DisableCanvas();
    }

    public void DisableCanvas()
    {
        if (_canvas != null)
        {
            Destroy(_graphicRaycaster);
            Destroy(_canvas);
        }
            
    }

    public void EnableCanvas()
    {
        // Destroy completes after the current frame, and only then does _canvas compare equal to
        // null, so a rebuild waits until an earlier DisableCanvas has taken effect.
        if (_canvas == null)
        {
            _canvas = gameObject.AddComponent<Canvas>();
            if (addRaycast)
                _graphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
            _canvas.overrideSorting = true;
            _canvas.sortingLayerName = "UI";
            _canvas.sortingOrder = sortingOrder;
        }
        
    }
    

    // Update is called once per frame
    void Update()
    {

	}
}
