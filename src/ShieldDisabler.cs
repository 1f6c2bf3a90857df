/*
 * Capture point with a progress bar. After SetActive shows the ObjectiveCircle and the progress
 * base, Update adds time only while the circle is activated. At captureTimeSeconds it shrinks the
 * circle, hides both particle effects and, 1.5 seconds later, scales the progress base's local y
 * to 0 with iTween. Time never drains, and IsCompleted exposes the result for other code to poll.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShieldDisabler : MonoBehaviour {
    ObjectiveCircle _objectCircle;
    public ObjectiveCircle objectiveCircle {
        get {
            return _objectCircle;
        }
        private set {
            _objectCircle = value;
        }
    }

    public float captureTimeSeconds;

    public Image questProgress;
    public Image progressBase;
    public ParticleSystem effectBall;
    public ParticleSystem effectRay;

    private bool _isActive;
    private float _currentCaptureTime;
    Hashtable _scaleArgs;
    private bool _completed;

    private void Awake() {
        if (GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id) > 0) {
            // The faster-completion skill removes a fraction of the time; for example, a value of
            // 0.5 halves it.
            captureTimeSeconds *= (1 - GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id, 0));
        }
        objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        objectiveCircle.gameObject.SetActive(false);
        // Reused iTween arguments: easeOutBack over 0.5 s in local space, and hideProgress sets y
        // to 0 before its ScaleTo call.
        _scaleArgs = new Hashtable {
                { "easeType", iTween.EaseType.easeOutBack },
                { "y", 2f },
                { "time", 0.5f },
                { "islocal", true },
            };
        progressBase.gameObject.SetActive(false);
    }

    private void Update() {
        if (_isActive) {
            if (objectiveCircle.isActivated()) {
                _currentCaptureTime += Time.deltaTime;
            }
            // _isActive becomes false here, so this block and the bar update run for the rest of
            // this frame and then stop.
            if (_currentCaptureTime >= captureTimeSeconds) {
                objectiveCircle.Shrink(0);
                _isActive = false;
                _completed = true;
                StartCoroutine(hideProgress());
                effectBall.gameObject.SetActive(false);
                effectRay.gameObject.SetActive(false);
            }
            questProgress.fillAmount = GetProgress();
        }
    }

    IEnumerator hideProgress() {
        yield return new WaitForSeconds(1.5f);
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
    }

    public void SetColor(Color color) {
        objectiveCircle.SetActiveColor(color);
    }

    public void SetActive() {
        progressBase.gameObject.SetActive(true);
        objectiveCircle.gameObject.SetActive(true);
        _isActive = true;
    }

    public float GetProgress() {
        // Clamped to 1 because the last frame's step can overshoot captureTimeSeconds.
        return Mathf.Min(_currentCaptureTime / captureTimeSeconds, 1);
    }

    public bool IsCompleted() {
        return _completed;
    }
}
