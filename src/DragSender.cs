/*
 * Forwards drag events from this UI element to another GameObject through SendMessage, but only
 * while that object is active. Drags are ignored until the tutorial is completed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragSender : MonoBehaviour, IDragHandler,IEndDragHandler{

	
	[Tooltip("GameObject that you want to send drag info to")]
	public GameObject targetGameObject;
    
    private bool suspendDrag;
	
	void Start () {
        
	}

    void OnEnable()
    {        
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnDrag(PointerEventData eventData) {
        // suspendDrag lets only the first OnDrag of a gesture through. Later drag frames are
        // dropped until OnEndDrag clears the flag.
        if (suspendDrag || !GameData.Instance.isTutorialCompleted()) { return; }     
        suspendDrag = true;        
		if (targetGameObject.activeSelf) { targetGameObject.SendMessage("OnDrag", eventData); }
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (targetGameObject.activeSelf) { targetGameObject.SendMessage("OnEndDrag",eventData); }
        suspendDrag = false;
	}	
}
