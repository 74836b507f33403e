using UnityEngine;

public class DynamicSortingOrder : MonoBehaviour {

    private SpriteRenderer spriteRenderer;
    public int OrderOffset;
    public Transform pivote;

    // Use this for initialization
    void Start () {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        // Without a pivot, the object's own position drives sorting.
        if(pivote == null)
        {
            pivote = this.transform;
        }
    }
	
	// Update is called once per frame
	void LateUpdate () {
        // Higher objects draw behind lower ones. The cast truncates toward zero: y 2.7 with offset
        // 5 gives -2 + 5 = 3, and any y between -1 and 1 gives the offset alone.
        spriteRenderer.sortingOrder = (int)(pivote.position.y * -1) + OrderOffset; 
    }
}
