/*
 * Gates the loading scene. It caps the frame rate at 30 and keeps the screen awake. Each frame,
 * once a connection is reported and the first end of frame has passed, it starts the Swrve SDK if
 * needed. When Swrve's user resources exist, it sends the session-start event, begins loading
 * MainMenu asynchronously and disables itself, so this happens only once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneChange: MonoBehaviour
{
    private CheckInternetConnection checkInternetConnection;
    private bool connectionCheckDelayComplete;

    protected virtual void Start()
    {
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        checkInternetConnection = GetComponent<CheckInternetConnection>();

        StartCoroutine(connectionCheckDelay());
    }

    protected virtual void Update()
    {
        if (isOnline())
        {
            if (SwrveComponent.Instance.SDK.Initialised == false)
            {
                SwrveComponent.Instance.Init();
            }

            bool isInitalized = isSwrveInitializedAndDownloadedResources();
            if (isInitalized)
            {
                SWRVE.SendEvent("general.sessionStart");
                SceneManager.LoadSceneAsync("MainMenu");
                enabled = false;
            }
        }
    }

    private bool isSwrveInitializedAndDownloadedResources()
    {
        return SwrveComponent.Instance != null && SwrveComponent.Instance.SDK.ResourceManager.UserResources != null;
    }

    IEnumerator connectionCheckDelay()
    {
        yield return new WaitForEndOfFrame();
        // Until this runs, isOnline stays false even when a connection is reported.
        connectionCheckDelayComplete = true;
    }

    private bool isOnline()
    {
        return checkInternetConnection.IsConnected() && connectionCheckDelayComplete;
    }
}
