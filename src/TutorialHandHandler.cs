/*
 * Places a 3D pointing hand, drawn by its own camera, over a world position or a UI element. The
 * target point is turned into viewport coordinates by the camera that sees it, then back into
 * world space through the hand camera, and handOffset is added. A world position is stored and
 * applied again every LateUpdate, so the hand follows it as the main camera moves.
 */
using UnityEngine;

public class TutorialHandHandler : MonoBehaviour 
{
    public Camera uiCamera;
    public Camera handCam;
    public GameObject handRoot;
    public GameObject handModel;
    public Vector3 handOffset;

    /// <summary>
    /// Null until setWorldPosition is called; while it holds a value, LateUpdate keeps passing it
    /// back to setWorldPosition.
    /// </summary>
    private Vector3? _worldPosition;

    public void setWorldPosition(Vector3 pos)
	{
        handModel.SetActive(true);
        _worldPosition = pos;
        Vector3 relativePos = Camera.main.WorldToViewportPoint(pos);
        handRoot.transform.position = handCam.ViewportToWorldPoint(relativePos) + this.handOffset;
	}

    public void setUIPosition(GameObject uiItem, bool hideHand)
    {
        this.handModel.SetActive(true);
        // The model ends up active unless hideHand is true; the root moves either way.
        if (hideHand)
        {
            this.handModel.SetActive(false);
        }
        
        this.handRoot.transform.position = this.getTargetPosition(uiItem) + this.handOffset;
    }

    public void TweenUIPosition(GameObject uiTargetItem, Vector2 relativeOffset)
    {
        // Eases the root to the target over 0.3 s instead of jumping there.
        iTween.MoveTo(handRoot, iTween.Hash("easeType", iTween.EaseType.easeOutSine,
            "position", this.getTargetPosition(uiTargetItem, relativeOffset) + this.handOffset, "time", 0.3f));
    }

    private Vector3 getTargetPosition(GameObject uiTargetItem)
    {
        return this.getTargetPosition(uiTargetItem, Vector2.zero);
    }

    private Vector3 getTargetPosition(GameObject uiTargetItem, Vector2 relativeOffset)
    {
        RectTransform targetRectTransform = uiTargetItem.GetComponent<RectTransform>();
        // relativeOffset is in multiples of the rect's size: on a 200 by 100 rect, (0, -1.5) gives
        // (0, -150) from the centre in local units.
        Vector2 sizeOffset = new Vector2(targetRectTransform.rect.size.x * relativeOffset.x, targetRectTransform.rect.size.y * relativeOffset.y);
        // The rect centre plus offset goes from local to world space, then into the UI camera's
        // viewport.
        Vector3 relativePos = uiCamera.WorldToViewportPoint(targetRectTransform.transform.TransformPoint(targetRectTransform.rect.center + sizeOffset));
        return handCam.ViewportToWorldPoint(relativePos);
    }
    
    public void playDoubleTap()
    {
        this.handRoot.GetComponent<Animator>().Play("IDLE_DOUBLE_TAP");
    }

	protected virtual void LateUpdate () 
	{
	    if (_worldPosition != null) 
		{
			setWorldPosition(_worldPosition.Value);
		}
	}
}
