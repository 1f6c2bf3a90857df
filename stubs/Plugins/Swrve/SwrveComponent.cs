// Stand-in for the Swrve Unity SDK's SwrveComponent (not Swrve): the scene's component that holds the SDK object.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
    private static SwrveComponent _instance;
    private SwrveSDK _sdk = new SwrveSDK();

    /// <summary>The SDK component of the running game (the first one that woke, else one found in the scene).</summary>
    public static SwrveComponent Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SwrveComponent>();
            }
            return _instance;
        }
    }

    /// <summary>The SDK: not initialised until Init.</summary>
    public SwrveSDK SDK
    {
        get { return _sdk; }
    }

    void Awake()
    {
        // The SDK lives for the whole session, so the events of every scene reach it.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Initialises the SDK: reads the user resources (see SwrveSDK.ResourcesFileSetting).</summary>
    public void Init()
    {
        _sdk.Init();
    }
}
