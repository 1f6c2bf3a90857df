using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;//basic implementation of GooglePlayServices API calls
using GooglePlayGames.BasicApi.SavedGame;//used for Saving/Loading to the cloud.
using System;

/// <summary>
/// Wraps Google Play Games sign-in, sign-out and achievements.
/// </summary>
public class PlayGamesServicesManager {

	//Constructor
	public PlayGamesServicesManager() {

	}

	/// <summary>
	/// This function needs to get called in the first frame of the first scene
	/// </summary>
	public void InitPlayGamesPlatform() {
		// Check whether current device is Android
		if (Application.platform != RuntimePlatform.Android)
			return;

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		PlayGamesPlatform.DebugLogEnabled = true;
		// InitializeInstance must come before Activate so the platform picks up this
		// configuration.
		PlayGamesPlatform.InitializeInstance(config);

		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();

		Debug.Log("GooglePlayGames: Activated! IsAuthenticated: " + PlayGamesPlatform.Instance.IsAuthenticated());
	}

	/// <summary>
	/// This function needs to get called whenever we want to log in, e.g. every time the app becomes active or on game load from title screen
	/// </summary>
	public void LogIn() {
		// Check whether we are already logged in
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			// After one successful full login, silent sign-in is tried first, and the full prompt
			// appears only if it fails.
			Debug.Log("GooglePlayGames: LogIn!");

			// Check whether the user has started initial login process (full login) of Play Games Service
			if (!GameData.Instance.GetFirstGooglePlayLoginAsked()) {
				// Run full login
				FullLoginToPlayGamesPlatform();
			} else {
				// Run silent login
				// If silent login fails, run full login
				SilentLoginToPlayGamesPlatform(() => FullLoginToPlayGamesPlatform());
			}
		}
	}

	/// <summary>
	/// This function needs to get called whenever we want to log out, e.g. options menu...
	/// </summary>
	public void LogoutFromPlayGamesPlatform() {
		if (Application.platform != RuntimePlatform.Android)
			return;

		if (!PlayGamesPlatform.Instance.IsAuthenticated())
			return;

		// Clearing the first-login flag sends the next LogIn straight to the full prompt. Both
		// flags are saved immediately.
		PlayGamesPlatform.Instance.SignOut();

		GameData.Instance.SetFirstGooglePlayLoginAsked(false);
		GameData.Instance.SetDoNotAutomaticallyAuthGooglePlay(true);
		GameData.Instance.savePlayerData();

		Debug.Log("GooglePlayGames: LogOut!");
	}

	/// <summary>
	/// First-time login to Google Play Games and when it succeeds it flags the game data so we know you have started the process.
	/// </summary>
	private void FullLoginToPlayGamesPlatform() {
		// false requests interactive sign-in. Flags are saved only on success, so a failed or
		// cancelled prompt is offered again next time.
		PlayGamesPlatform.Instance.Authenticate((bool success) => {
			if (success) {
				Debug.Log("GooglePlayGames: FullLoginToPlayGamesPlatform Sucess");

				GameData.Instance.SetFirstGooglePlayLoginAsked(true);
				GameData.Instance.SetDoNotAutomaticallyAuthGooglePlay(false);
				GameData.Instance.savePlayerData();


			} else {
				Debug.Log("GooglePlayGames: FullLoginToPlayGamesPlatform Failed");
			}
		}, false);
	}

	/// <summary>
	/// Log-in code when you are re-intializing Google Play Gaming Services. (so, "silent").
	/// We only call this part after the first-time attempt for full log-in to Google Play Games has been called.
	/// </summary>
	/// <param name="reaction"></param>
	private void SilentLoginToPlayGamesPlatform(Action reaction) {
		// true requests silent sign-in. reaction runs only on failure and must not be null.
		PlayGamesPlatform.Instance.Authenticate((bool success) => {
			if (success) {
				Debug.Log("GooglePlayGames: Silent auth Success");
			} else {
				Debug.Log("GooglePlayGames: Silent auth Failed");

				// Run reaction action
				reaction.Invoke();
			}
		}, true);
	}

	/// <summary>
	/// Unlock an achievement using GOOGLE PLAY GAMES PLATFORM
	/// </summary>
	/// <param name="achID"></param>
	public void UnlockAchievementOnPlayGamesPlatform(string achID) {
		// A failed unlock is only logged and never retried.
		PlayGamesPlatform.Instance.UnlockAchievement(achID, (bool success) => {
			Debug.Log("GooglePlayGames: Achievement unlocked: " + success);
		});
	}

	/// <summary>
	/// Opens up Achievements interface of GOOGLE PLAY GAMES PLATFORM
	/// </summary>
	public void ShowGoogleGamesPlatformAchievements() {
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

}
