/*
 * Starts the Facebook SDK on awake, or reports app activation if it has already started, and keeps
 * the first instance alive across scene loads.
 */
using Facebook.Unity;
using UnityEngine;

// A class that handles all interaction with Facebook through the unity plugin
public class FBHandler : MonoBehaviour {

    #region Singleton pattern
    private static FBHandler instance;

    public static FBHandler Instance {
        get {
            return instance ?? (instance = FindObjectOfType<FBHandler>());
        }
    }

    /// <summary>
    /// Set by the first instance to awake; later instances do not replace it or persist across
    /// loads, but they still run the SDK init or activation below.
    /// </summary>
    private static bool created = false;

    void Awake() {
        if (!created) {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }

        if (!FB.IsInitialized) {
            FB.Init(SetInit, OnHideHG);
            Debug.Log("*** FB Init");
        }
        else {
            FB.ActivateApp();
            Debug.Log("*** FB ActivateApp");
        }
    }
    #endregion

    void SetInit() {

        // Log this to Facebook's analytics
        FB.ActivateApp();

        Debug.Log("*** FB SetInit");
    }

    void OnHideHG(bool isGameShow) {
        Debug.Log("*** FB OnHideHG");
    }
}
