/*
 * Drives an escort. After SetActive shows the start circle, the escorted unit stays invulnerable
 * until that circle is activated; it then becomes targetable and follows the player. The squared
 * distance to the player beacon is split into StopsCount fractions, and at each boundary the unit
 * halts for StopsDuration before following again. On the last leg it heads for the beacon once
 * near and finishes on arrival. Update reports success or failure to MissionController once,
 * guarded by finishedPlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     This objective requires the pioneer to escort scientist by defending him, until objective point is reached
/// </summary>
public class ObjectiveEscortScientist : MonoBehaviour, IObjectiveHandler
{
    public HealthHandler PioneerHealthHandler;
    public AttackTarget PioneerAttackTarget;
    public EnemySpawner EnemySpawner;
    public ObjectiveCircle ObjectiveCircle;
    public IngameTextHandler IngameTextHandler;
    public TargetChaseHandler TargetChaseHandler;
    public Image HealthBase;
    public string DisplayedText;
    [Tooltip(
        "Minimum value is 1 which means the beacon. This digit means how many times pioneer should stop before getting to beacon. Final stop is beacon."
        )]
    public int StopsCount = 1;
    [Tooltip("For how long pioneer should stop in a seconds")]
    public float StopsDuration;
    public int ObjectiveExp;
    public AnimationCurve ExpCurve;

    public int ObjectiveRankPoints;
    private Color indicatorColor;
    private bool finishedPlay;
    private Hashtable scaleArgs;
    private bool isActive;
    private string textDefending;
    private GameObject playerGameObject;
    private GameObject beaconGameObject;

    private bool isObjectiveStarted;
    private bool isObjectiveActive;
    private bool isObjectiveFinished;
    private int stopsReached;
    private float startDistance;
    
    private float stopTimestamp;

    // Use this for initialization
    private void Awake()
    {
        playerGameObject = LevelController.Instance.player;
        beaconGameObject = LevelController.Instance.playerBeacon.gameObject;
        isObjectiveStarted = false;
        isObjectiveFinished = false;
        isObjectiveActive = false;
        stopsReached = 0;
        //initially protect scientist until trigger radius is reached
        PioneerHealthHandler.setGodMode(true);
        PioneerHealthHandler.increaseMaxHealth(GameData.Instance.getDamageDifficultyMultiplier());
        // Priority stays 0 while waiting and is raised to 2000 once the escort starts.
        PioneerAttackTarget.defaultPriority = 0;
        HealthBase.gameObject.SetActive(false);
        ObjectiveCircle.gameObject.SetActive(false);
        scaleArgs = new Hashtable
        {
            {"easeType", iTween.EaseType.easeInOutCubic},
            {"y", 2f},
            {"time", 0.5f},
            {"islocal", true}
        };
        HealthBase.gameObject.SetActive(false);
        textDefending = Localizer.text("OBJECTIVE_DEFENDING");
    }

    public bool IsFinished()
    {
        return isObjectiveFinished;
    }

    public bool isFailed()
    {
        // Unity's implicit bool check treats a destroyed or unassigned handler as not failed.
        if (!PioneerHealthHandler)
        {
            return false;
        }
        return PioneerHealthHandler.isDead();
    }

    public bool IsTargetedByEnemies()
    {
        // The unit is reported as targeted only between the start of the escort and its end.
        return isObjectiveStarted && !IsFinished() && !isFailed();
    }

    public float GetProgress()
    {
        // Example: 1 of 3 stops reached gives about 0.33.
        return (float)stopsReached / StopsCount;
    }

    private IEnumerator hideProgress()
    {
        yield return new WaitForSeconds(1.5f);
        scaleArgs["y"] = 0;
        iTween.ScaleTo(HealthBase.gameObject, scaleArgs);
    }

    // Update is called once per frame
    private void Update()
    {
        if (isObjectiveActive && !finishedPlay)
        {
            if (!isObjectiveStarted && ObjectiveCircle.isActivated())
            {
                PioneerAttackTarget.defaultPriority = 2000;
                PioneerHealthHandler.setGodMode(false);
                isObjectiveStarted = true;
                TargetChaseHandler.setTarget(playerGameObject);
                // Squared distance at the start is the baseline that each stop threshold is a
                // fraction of.
                startDistance = (beaconGameObject.transform.position - transform.position).sqrMagnitude;
            }
            if (IsFinished())
            {
                if (!finishedPlay)
                {
                    finishedPlay = true;
                    MissionController.Instance.ObjectiveCompleted(this, true);
                }
            }
            else if (isFailed())
            {
                IngameTextHandler.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_FAILED"), 2f);
                if (!finishedPlay)
                {
                    finishedPlay = true;
                    StartCoroutine(hideProgress());
                    MissionController.Instance.ObjectiveFailed(this);
                }
            }
			else if (!IsFinished() && isObjectiveStarted)
			{
				// A stopTimestamp of 0 means the unit is moving; a nonzero value is the time the
				// current halt began.
				if(stopTimestamp == 0)
				{
					var distance = (beaconGameObject.transform.position - transform.position).sqrMagnitude;
					// The last leg is the one whose next stop is the beacon itself.
					if(stopsReached + 1 == StopsCount)
					{
						// These are squared distances: below 50 (about 7.07 units) the unit heads
						// to the beacon, and inside 4 (2 units) the escort finishes.
						if(distance < 50)
						{
							TargetChaseHandler.setTarget(beaconGameObject);
							isObjectiveFinished = distance < 4;
						}
					}
					else if(startDistance - distance >= ((stopsReached + 1f)/StopsCount) * startDistance)
					{
						stopTimestamp = Time.time;
						TargetChaseHandler.setTarget(null);
					}
				}
				else
				{
					// After the halt, the unit follows the player again and the stop is counted.
					if(Time.time - stopTimestamp >= StopsDuration)
					{
						TargetChaseHandler.setTarget(playerGameObject);
						stopTimestamp = 0;
						stopsReached++;
					}
				}
			}
        }
    }

    public string GetName()
    {
        return DisplayedText;
    }

    public string GetLocalizedName()
    {
        return Localizer.text(DisplayedText);
    }

    public void SetActive()
    {
        isObjectiveActive = true;
        ObjectiveCircle.gameObject.SetActive(true);
        HealthBase.gameObject.SetActive(true);
        IngameTextHandler.showText(Localizer.text(DisplayedText), 0f);
    }

    public bool IsActive()
    {
        return isObjectiveActive;
    }

    public bool HasSpawnPosition()
    {
        return true;
    }

    public Color GetColor()
    {
        return indicatorColor;
    }

    public void SetColor(Color color)
    {
        indicatorColor = color;
        ObjectiveCircle.SetActiveColor(color);
    }

    public void DebugFinish()
    {
        // Fills GetProgress to 1; IsFinished reads isObjectiveFinished, which this leaves
        // unchanged.
        stopsReached = StopsCount;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }

    public int GetObjectiveExp()
    {
        return ObjectiveExp + Mathf.RoundToInt(ExpCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public int GetObjectiveRankPoints()
    {
        return ObjectiveRankPoints;
    }

    public float GetCaptureRange()
    {
        return ObjectiveCircle.Radius - 1;
    }

    public Vector3 GetCapturePosition()
    {
        return ObjectiveCircle.transform.position;
    }
}
