/*
 * Runs the mission failure popup. showFailureScreen opens it as the root window and maps the
 * Android back button to continuePressed. Both buttons hide the popup, set the time scale back to
 * 1, start a scene transition and send a "mission.retryPopup" SWRVE event. The event carries the
 * mission number and a flag for which choice was made.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailureScreenHandler : MonoBehaviour {

    public void continuePressed()
    {
        // Only this path clears the back button action. restartMission leaves it as it is.
        GameData.Instance.disableAndroidBackButton();
        gameObject.SetActive(false);
        Time.timeScale = 1.0f;
        TransitionManager.Instance.transitionTo("MainMenu");


        SWRVE.EventBuilder builder = new SWRVE.EventBuilder();
        builder.AddParam("tappedDecline", true);
        builder.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        SWRVE.SendEvent("mission.retryPopup", builder);
        SWRVE.SendUserAttributes();
    }

    public void restartMission()
    {
        gameObject.SetActive(false);
        Time.timeScale = 1.0f;
        TransitionManager.Instance.transitionTo("Game");

        SWRVE.EventBuilder builder = new SWRVE.EventBuilder();
        builder.AddParam("tappedRetry", true);
        builder.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        SWRVE.SendEvent("mission.retryPopup", builder);
        SWRVE.SendUserAttributes();
    }

    public void showFailureScreen()
    {
        // The back button behaves the same as declining, so it also sends the decline event.
        GameData.Instance.setAndroidBackButtonAction(continuePressed);
        GameData.Instance.setRootWindowOnStack(gameObject);
        gameObject.SetActive(true);
    }
}
