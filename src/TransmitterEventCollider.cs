/*
 * Forwards Unity collider messages to UnityEvents set in the inspector: 2D trigger enter and exit,
 * mouse over (raised each frame the pointer stays on the collider) and mouse exit. OnMouseEnter is
 * empty, so the enter event fires only when Enter is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class TransmitterEventCollider : MonoBehaviour {

    public UnityEvent enter;
    public UnityEvent over;
    public UnityEvent exit;

    public UnityEvent onTriggerEnter2D;
    public UnityEvent onTriggerExit2D;

    // Use this for initialization
    void Start () {
		
	}

    public void OnTriggerEnter2D(Collider2D other)
    {
        onTriggerEnter2D.Invoke();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        onTriggerExit2D.Invoke();
    }

    public void Enter()
    {
        enter.Invoke();
    }

    public void OnMouseEnter()
    {
        
    }

    public void OnMouseOver()
    {
        over.Invoke();
    }

    public void OnMouseExit()
    {
        
        exit.Invoke();
    }
}
