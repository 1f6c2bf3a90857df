/*
 * Lays out its tabs as pages stacked vertically one screen height apart, and scrolls between them
 * by adding a shared offset each frame. Vertical swipes are smoothed into an average delta, and on
 * release they move one tab up or down; tabSelected and moveToTab set the target tab directly.
 * During a slide only the outgoing and incoming pages stay active, and the others are hidden once
 * the offset settles.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabbedMenu : MonoBehaviour 
{	
	public Canvas parentCanvas;
	public TabHandler[] tabs;

	private int _activeTab = 0;
	private float _targetOffset = 0;
	private float _offset = 0;
	
	private bool _isDragging = false;
	private Vector3 _start;
	private Vector3 _last;
	private float _avgDelta = 0;
	private bool _tabChangeInProgress;

	void Start () {

		for(int i=0;i<tabs.Length;i++){
			// Dividing by the canvas scale factor turns screen pixels into canvas units, so page i
			// sits exactly i screen heights up.
			tabs[i].targetItem.transform.localPosition = new Vector3(0, Screen.height*i/parentCanvas.scaleFactor , 0);
			tabs[i].targetItem.SetActive(true);
		}
		
		_isDragging = false;
	}

	void Update () {
		if (Input.GetMouseButtonDown(0)) {
			_isDragging = true;
			_start = Input.mousePosition;
			_last = Input.mousePosition;
		}
		
		if (Input.GetMouseButton(0) && _isDragging) {
			// Movement counts only once the pointer is more than 10% of the screen height away
			// from where it went down; after that, each frame's delta feeds an average that gives
			// new values a weight of 1/5.
			if ((_start-Input.mousePosition).sqrMagnitude > Screen.height*0.1f*Screen.height*0.1f) {
				float delta = Input.mousePosition.y-_last.y;
				_avgDelta = _avgDelta *4f/5 + delta/5;
			}
			_last = Input.mousePosition;
		}
		
		if (Input.GetMouseButtonUp(0)) {
			float treshold = Screen.height*0.025f;

            // With a known dpi the threshold is four times the screen diagonal in inches; for
            // example, 1920x1080 at 400 dpi is about 5.5 inches, giving a threshold near 22.
            if (Screen.dpi > 0)
			{
                float dp = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
                treshold = dp / Screen.dpi * 4;
            }

			_isDragging = false;
			// A negative average moves to the next tab and a positive one to the previous tab,
			// limited to the ends of the array.
			if (_avgDelta < -treshold && _activeTab < tabs.Length-1) {
				tabSelected(tabs[_activeTab+1]);
			}
			if (_avgDelta > treshold && _activeTab > 0) {
				tabSelected(tabs[_activeTab-1]);
			}
			_avgDelta = 0;
		}
		
		// Each frame closes deltaTime/0.25 of the remaining gap; within one unit it snaps to the
		// target and hides every page but the active one.
		if(Mathf.Abs(_offset - _targetOffset) > 1){
			_offset += ( _targetOffset - _offset ) * Time.deltaTime/0.25f;
		}else if(_tabChangeInProgress){
			_tabChangeInProgress = false;
			_offset = _targetOffset;
			for(int i=0; i<tabs.Length;i++){
				if(i!=_activeTab && (tabs[i].targetItem.activeSelf) ){
					tabs[i].targetItem.SetActive(false);
				}
			}
		}

		for(int i=0;i<tabs.Length;i++){
			tabs[i].targetItem.transform.localPosition = new Vector3(0, Screen.height*i/parentCanvas.scaleFactor + _offset, 0);
		}
	}

	public void moveToTab(int index){
		setTargetTab(index);
		// Unlike tabSelected, this jumps instantly by copying the target offset, then sends the
		// analytics event mapped to indices 0 to 5.
		_offset = _targetOffset;

		string eventName = string.Empty;
		switch (index) 
		{
		case 0:
			eventName = "menu.enterPioneerStatus";
			break;
		case 1:
			eventName = "menu.enterWeapons";
			break;
		case 2:
			eventName = "menu.enterCombat";
			break;
		case 3:
			eventName = "menu.enterSurvival";
			break;
		case 4:
			eventName = "menu.enterPioneerSkills";
			break;
		case 5:
			eventName = "menu.enterBestiary";
			break;
		default:
			break;
		}

		SWRVE.SendEvent(eventName);
		SWRVE.SendUserAttributes();
	}
	
	public void tabSelected(TabHandler tab) {
		for(int i=0;i<tabs.Length;i++){
			if (tabs[i]==tab) {
				setTargetTab(i);
				break;
			}
		}
	}
	
	private void setTargetTab(int index) {
		int previousTab = _activeTab;
		for (int i=0; i<tabs.Length; i++) {
			// The outgoing and incoming pages stay active so both are visible while the offset
			// slides; Update hides the old page afterwards.
			if(i != previousTab && i!=index){
				tabs[i].targetItem.SetActive(false);
			}

			if (index == i) {
				_activeTab = i;
				// A negative offset of i screen heights brings page i to the origin.
				_targetOffset=-Screen.height*i/parentCanvas.scaleFactor;
				tabs[i].targetItem.SetActive(true);
			}
		}
		_tabChangeInProgress = true;	
	}
	
	public void onMoveOutComplete() {
		this.gameObject.SetActive(false);
	}
}
