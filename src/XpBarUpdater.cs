/*
 * Fills the player's level, an optional next-level label and the XP progress bar from GameData
 * once, at start. Later XP changes are not reflected.
 */
using UnityEngine;
using UnityEngine.UI;

public class XpBarUpdater : MonoBehaviour {

    public Text levelNumber;
    public Text nextLevelText;
    public Image progressImage;

    private void Start () {
        levelNumber.text = "" + GameData.Instance.getPlayerLevel();

        if (nextLevelText) {
            nextLevelText.text = Localizer.Instance.getLocalizedText("LEVEL_PREFIX") + " " + (GameData.Instance.getPlayerLevel() + 1);
        }

        progressImage.fillAmount = GameData.Instance.getPlayerLevelProgress(GameData.Instance.getPlayerXp());
	}
}
