/*
 * Keeps one persistent component that passes Google Play Games setup, sign-in, sign-out and
 * achievement calls to a PlayGamesServicesManager it owns. The first copy to wake survives scene
 * loads. On Start it initialises the platform, then signs in unless saved game data says not to.
 */
using GooglePlayGames;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every copy shares it; it records that one copy has already been kept across scene
    /// loads.
    /// </summary>
    static bool created;

    static SocialManager instance;

    PlayGamesServicesManager currentPlayGamesManager = new PlayGamesServicesManager();

    public static SocialManager Instance
    {
        get
        {
            // Looked up on first access and cached; it stays null if no such component is in the
            // scene.
            if (instance == null)
            {
                instance = FindObjectOfType<SocialManager>();
            }

            return instance;
        }
    }

    void Awake()
    {
        if (!created)
        {
            GameObject.DontDestroyOnLoad(gameObject);
            created = true;
        }
        else
        {
            // Later copies remove only this component and leave their GameObject in place.
            GameObject.Destroy(this);
        }
    }

    void Start()
    {
        InitGooglePlayGames();

        if (!GameData.Instance.GetDoNotAutomaticallyAuthGooglePlay())
        {
            LogInGooglePlayGames();
        }
    }

    public void InitGooglePlayGames()
    {
        currentPlayGamesManager.InitPlayGamesPlatform();
    }

    public void LogInGooglePlayGames()
    {
        currentPlayGamesManager.LogIn();
    }

    public void LogoutPlayGameServices()
    {
        currentPlayGamesManager.LogoutFromPlayGamesPlatform();
    }

    public void UnlockAchievement(string achID)
    {
        Debug.Log("GooglePlayGames: Achievement: " + achID + " Unlocked!");

        currentPlayGamesManager.UnlockAchievementOnPlayGamesPlatform(achID);
    }

    public void ShowAchievements()
    {
        currentPlayGamesManager.ShowGoogleGamesPlatformAchievements();
    }
}
