/*
 * Switches the shop between a coins tab and a tokens tab, showing one tab object and dimming the
 * other tab's canvas group to quarter opacity; it starts on coins.
 */
using UnityEngine;

public class ShopStateHandler : MonoBehaviour {

	public GameObject coinsTab;
	public GameObject tokensTab;
	public CanvasGroup coinsGroup;
	public CanvasGroup tokensGroup;

	
	void Start () {
		openCoins();
	}


	public void openCoins(){
		coinsTab.SetActive(true);
		tokensTab.SetActive(false);

		tokensGroup.alpha = 0.25f;
		coinsGroup.alpha = 1f;
	}

	public void openTokens(){
		tokensTab.SetActive(true);
		coinsTab.SetActive(false);
		
		tokensGroup.alpha = 1f;
		coinsGroup.alpha = 0.25f;
	}
}
