/*
 * Keeps one persistent object that fades a full-screen image to black, loads the requested scene,
 * then fades back in. transitionTo starts the fade to black. Update raises the image's alpha over
 * transitionTime in unscaled time and loads the scene once it is fully black. The sceneLoaded
 * callback and Start set _needsInit. init then shows the black image and waits two frames before
 * restarting the clock for the fade back. _transitionStamp at -1 means idle, and _updateCount at
 * -1 means no frame count is running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TransitionManager : MonoBehaviour {
    /// <summary>
    /// Holds the GameObject, so Instance looks up the component on each read.
    /// </summary>
    private static GameObject _instance = null;

    public static TransitionManager Instance {
        get {
            if(_instance) {
                return _instance.GetComponent<TransitionManager>();
            }
            else {
                return null;
            }
        }
    }

    public float transitionTime;

    public Image fadeImage;

    private string _nextScene;
    private float _transitionStamp;
    private bool _transitionIn;
    private Color _color;

    private int _updateCount;
    private bool _needsInit;

    void Awake () {
        // Only the first instance survives scene loads. Later copies destroy themselves.
        if (!_instance) {
            _color = Color.black;
            _transitionStamp = -1.0f;
            _transitionIn = false;
            _needsInit = false;

            _instance = gameObject;
            DontDestroyOnLoad (gameObject);
        } else {
            Destroy (gameObject);
        }
    }

    private void OnEnable() {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
        _needsInit = true;
    }

    private void OnDisable() {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    private void Start() {
        _needsInit = true;
    }

    public bool isTransitioning() {
        return _transitionStamp > 0.0f;
    }

    private void init() {
        // Mid-transition after a load: the image covers the screen again and the two-frame count
        // starts.
        if(_transitionStamp > 0.0f) {
            _updateCount = 0;
            fadeImage.gameObject.SetActive( true );
            fadeImage.color = _color;
        }
        else {
            fadeImage.gameObject.SetActive( false );
            _updateCount = -1;
        }
        _needsInit = false;
    }

    // Update is called once per frame
    void Update () {
        if(_needsInit == true) {
            init();
        }
        if(_updateCount >= 0) {
            _updateCount++;
            // The clock restarts here, so time spent in the first frames after the load does not
            // eat into the fade.
            if(_updateCount >= 2) {
                _transitionStamp = Time.unscaledTime;
                _updateCount = -1;
            }
        }
        if(_transitionStamp > 0.0f && _updateCount == -1) {
            // Example: transitionTime 1 and 0.25 s elapsed while fading back give alpha 0.75.
            _color.a = (Time.unscaledTime - _transitionStamp) / transitionTime;
            if(_transitionIn == false) {
                _color.a = 1.0f - _color.a;
            }
            fadeImage.color = _color;

            if(Time.unscaledTime - _transitionStamp > transitionTime) {
                if(_transitionIn == true) {
                    // The stamp stays set, and after the load init restarts the timing for the
                    // fade back.
                    _transitionIn = false;

                    // do stuff when black screen
                    if(_nextScene != string.Empty) {
                        SceneManager.LoadScene(_nextScene);
                        _nextScene = string.Empty;
                    }
                }
                else {
                    _transitionStamp = -1.0f;
                    fadeImage.gameObject.SetActive( false );
                }
            }
        }
    }

    public void transitionTo(string scene) {
        _nextScene = scene;
        _transitionStamp = Time.unscaledTime;
        _transitionIn = true;
        fadeImage.gameObject.SetActive( true );
        // -1 lets Update start the fade at once, with no frame count.
        _updateCount = -1;
    }
}
