/*
 * Debug buttons that change saved progress or the running level. The actions that reload a scene
 * or end play first call debugResumeGame on the pause screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DebugCanvasHandler : MonoBehaviour {

    public PauseScreenHandler pauseScreen;

    void Start()
    {
    }

    public void resetProgress()
    {
        pauseScreen.debugResumeGame();
        GameData.Instance.resetPlayerProgress();
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Sets the completed count to one past the highest completed level plus the requested amount.
    /// For example, a highest of 4 and levels of 3 gives 8.
    /// </summary>
    public void unlockLevels(int levels)
    {
        pauseScreen.debugResumeGame();
        GameData.Instance.setCompletedLevels(GameData.Instance.getHighestCompletedLevel() + levels + 1);
        SceneManager.LoadScene("MainMenu");
    }

    public void unlockItems()
    {
        
        // Adds one token to every skill whose id is not PLAYER_SKILL_NONE, on each call. The
        // PLAYER_SKILL_NONE entry gets a token only while its count is zero.
        for(int i = 0; i < ListConfig<SkillSpecs, SkillIds>.getSpecsList().Length; ++i)
        {
            SkillSpecs sp = ListConfig<SkillSpecs, SkillIds>.getSpecsList()[i];
            if(GameData.Instance.getTokenCount(sp.name) == 0 || sp.id != SkillIds.PLAYER_SKILL_NONE)
            {
                GameData.Instance.addTokens(sp.name, 1, true);
            }
        }
    }

    public void addCoins(int value)
    {
        GameData.Instance.addCoins(value);
    }

    public void levelUp()
    {
        // Adds exactly the XP still needed, so one call raises the player by one level.
        GameData.Instance.addXp(GameData.Instance.getRemainingXpToLevelUp());
    }

    public void debugEndGame(bool success)
    {
        pauseScreen.debugResumeGame();
        gameObject.SetActive(false);
        LevelController.Instance.debugEndGame(success);
    }

    public void completeMissions()
    {
        pauseScreen.debugResumeGame();
        gameObject.SetActive(false);
        LevelController.Instance.completeMission();
    }
}
