/*
 * Checks the coin total every frame and rewrites the label only when the total changes. The -1
 * start value forces the first write.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyUpdater : MonoBehaviour {
    
    public Text coinsText;

    private int _coinsValue = -1;
    
	void Update () {
        if(_coinsValue != GameData.Instance.getCoins())
        {
            _coinsValue = GameData.Instance.getCoins();
            coinsText.text = "" + _coinsValue;
        }
	}
}
