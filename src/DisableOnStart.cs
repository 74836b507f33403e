/*
 * Deactivates its own GameObject on its first Start, so the object is hidden once the scene runs.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour {
	void Start ()
    {
        gameObject.SetActive(false);
	}
}
