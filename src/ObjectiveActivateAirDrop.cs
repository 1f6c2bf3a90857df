/*
 * Runs an objective in which the player stands inside a circle until a timer fills, after which an
 * escape pod drops in, its doors swing open and friendly robots appear around the site. Awake
 * shortens the required time by a passive skill and hides the circle, and SetActive shows the
 * circle and lets Update start counting. Update adds time while the ObjectiveCircle reports it is
 * activated and drains it otherwise. On completion Update tweens the pod, which calls explode when
 * it lands, and starts spawnRobots, which places robots on terrain points found by getSpawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ObjectiveActivateAirDrop : MonoBehaviour, IObjectiveHandler {
    public bool DisableColliderWhenCompleted = true;

    [Header("Unity prefabs setup")]
    public GameObject ProgressBar;

    public GameObject EscapePod;
    public GameObject[] Doors;
    public GameObject Beacon;
    public GameObject RoboBuddy;
    public GameObject SpawnEffect;
    public GameObject ExplosionEffect;
    public Image ProgressFill;
    public string NameText;
    public string ProgressText;
    public string DisplayText;

    /// <summary>
    /// Number of RoboBuddy copies spawnRobots places; if getSpawns finds fewer terrain points than
    /// this, none are spawned.
    /// </summary>
    public int RobotsToSpawn = 3;
    [Header("Objective setup")]
    public int ObjectiveExp;
    public AnimationCurve ExpCurve;
    public int ObjectiveRankPoints;
    /// <summary>
    /// Seconds the player must stay in the circle; Awake may shrink it, so the effective value is
    /// only known after Awake.
    /// </summary>
    public float collectTime;

    private ObjectiveCircle objectiveCircle;
    private IngameTextHandler ingameText;
    private bool collected = false;
    private bool isActive = false;

    private string textProgress;
    private string textDisplay;
    private Color indicatorColor;
    private float currentCollectTime;

    void Awake() {
        collected = false;
        ProgressBar.SetActive(false);
        objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        isActive = false;

        // With the faster-completion skill learned, the time is cut by the skill value as a
        // fraction: 10 seconds with a value of 0.2 becomes 10 × 0.8 = 8 seconds.
        string skill = GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id;
        if (GameData.Instance.getSkillLevel(skill) > 0) {
            collectTime *= (1f - GameData.Instance.getSkillValue(skill));
        }

        objectiveCircle.gameObject.SetActive(false);
        ingameText = GetComponent<IngameTextHandler>();
        textProgress = Localizer.text(ProgressText);
        textDisplay = Localizer.text(DisplayText);

        // Until both gameplay tutorials are done, the idle prompt becomes the generic
        // enter-the-circle hint.
        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted) {
            textDisplay = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }
    void Update() {
        if (isActive && !collected)
        {
            if (objectiveCircle.isActivated()) {
                currentCollectTime += Time.deltaTime;

                ingameText.showText(textProgress);

                ProgressBar.SetActive(true);
                ProgressFill.fillAmount = GetProgress();
                // The check is strict, so completion happens on the first frame the gathered time
                // goes past collectTime, not when it merely equals it.
                if (currentCollectTime > collectTime) {
                    ProgressBar.SetActive(false);
                    ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2);
                    objectiveCircle.Shrink();
                    collected = true;
                    if (DisableColliderWhenCompleted)
                    {
                        GetComponent<Collider>().enabled = false;
                    }
                    // The pod is enabled before the tween so it is visible while it slides to its
                    // local origin over one second; the tween's oncomplete calls explode on this
                    // object when it arrives.
                    EscapePod.SetActive(true);
                    GameObject.FindWithTag("MainCamera").GetComponent<CameraFollow>().shake(2.25f, 1f);
                    iTween.MoveTo(EscapePod, iTween.Hash("position", new Vector3(0, 0f, 0f), "islocal", true,
                     "easetype", iTween.EaseType.easeOutQuint, "time", 1f, "oncomplete", "explode", "oncompletetarget", gameObject));

                    // Each door turns 125 degrees about x, starting 1.25 seconds in, just after
                    // the pod lands at the one-second mark.
                    for (int i = 0; i < Doors.Length; i++)
                    {
                        iTween.RotateAdd(Doors[i], iTween.Hash("time", 2f, "easetype", iTween.EaseType.easeOutBounce, "x", 125, "delay", 1.25f));
                    }
                    // Robots appear 1.75 seconds after completion, while the mission controller is
                    // told at once, so the objective counts as done before the pod and robot
                    // sequence has played.
                    StartCoroutine(spawnRobots(1.75f));
                    MissionController.Instance.ObjectiveCompleted(this, true);
                }
            }
            else {
                ingameText.showText(textDisplay);

                // Outside the circle the timer drains at real-time rate and is clamped at zero, so
                // 3 gathered seconds take 3 seconds to empty.
                if (currentCollectTime > 0) {
                    currentCollectTime -= Time.deltaTime;
                    currentCollectTime = Mathf.Max(currentCollectTime, 0);
                    ProgressFill.fillAmount = GetProgress();
                }
            }
        }
    }
    /// <summary>
    /// Collects ground points in a ring around the objective where a robot-sized sphere can land on
    /// the terrain layer.
    /// </summary>
    List<Vector3> getSpawns()
    {
        List<Vector3> result = new List<Vector3>();
        int terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        float cCapsuleRadius = capsule.radius;
        Collider roboBuddyCollider = RoboBuddy.GetComponent<Collider>();
        float cMaxRoboRadius = Mathf.Max(roboBuddyCollider.bounds.extents.x, roboBuddyCollider.bounds.extents.z);
        Vector3 cDirToPlayer = (LevelController.Instance.player.transform.position - transform.position).normalized * cCapsuleRadius;

        for (int i = 0; i <= 360; i += 10)
        {
            // Of 37 samples, 0 to 360 degrees inclusive in 10-degree steps, each is rotated from
            // the player's direction, placed 1.5 capsule radii out and 10 units up; a radius of 4
            // puts the ring 6 units from the centre.
            Vector3 pos = transform.position + (Quaternion.AngleAxis(i, Vector3.up) * cDirToPlayer) * 1.5f + (Vector3.up * 10);
            RaycastHit hitInfo;
            // The sphere has the robot's widest horizontal extent, and a point is kept only if the
            // first collider hit is on the TerrainPlane layer, so spots covered by other colliders
            // are dropped.
            if (Physics.SphereCast(pos, cMaxRoboRadius, Vector3.down, out hitInfo))
            {
                if (hitInfo.collider.gameObject.layer == terrainLayer)
                {
                    result.Add(hitInfo.point);
                }
            }
        }

        return result;
    }
    /// <summary>
    /// Called by the pod's move tween when it lands; places a six-times-scaled explosion effect at
    /// the pod.
    /// </summary>
    void explode() {
        GameObject instance = Instantiate(ExplosionEffect) as GameObject;
        instance.transform.localScale = Vector3.one * 6;
        instance.transform.position = EscapePod.transform.position;
    }
    IEnumerator spawnRobots(float delay) {
        yield return new WaitForSeconds(delay);
        List<Vector3> spawns = getSpawns();
        // The whole batch is skipped when points are short, rather than spawning a partial set.
        if (spawns.Count < RobotsToSpawn) yield break;
        for (int i = 0; i < RobotsToSpawn; i++)
        {
            GameObject robot = Instantiate(RoboBuddy) as GameObject;
            // Spawns are taken at every other index, wrapping around the remaining list, and each
            // one is removed after use, so later indices skip over more of the list.
            int index = (i * 2) % spawns.Count;
            robot.transform.position = spawns[index];
            RobotFriendController controller = robot.GetComponent<RobotFriendController>();
            controller.spawnEffect = PoolIds.POOLED_UNNASSIGNED;
            
            GameObject instance = Instantiate(SpawnEffect) as GameObject;
            instance.transform.localScale = Vector3.one * 2;
            instance.transform.position = spawns[index];
            robot.SetActive(true);
            spawns.RemoveAt(index);
        }
    }
    IEnumerator activateRoboBuddy(GameObject go, float delay) {
        yield return new WaitForSeconds(delay);
    }

    public string GetName() {
        return NameText;
    }
    public string GetLocalizedName() {
        return Localizer.text(NameText);
    }
    public void SetActive() {
        objectiveCircle.gameObject.SetActive(true);
        isActive = true;
    }
    public bool IsFinished() {
        return (collected);
    }
    public bool IsActive() {
        return isActive;
    }
    /// <summary>
    /// Reports 1 once collected; before that it is the raw ratio of gathered to required time.
    /// </summary>
    public float GetProgress() {
        if (collected) return 1;
        return currentCollectTime / collectTime;
    }
    public bool IsTargetedByEnemies() {
        return false;
    }
    public bool HasSpawnPosition() {
        return true;
    }
    public Color GetColor() {
        return indicatorColor;
    }
    public void SetColor(Color color) {
        indicatorColor = color;
        objectiveCircle.SetActiveColor(color);
    }
    /// <summary>
    /// Marks the objective done and reports it with false, skipping the pod, door and robot
    /// sequence that Update plays.
    /// </summary>
    public void DebugFinish() {
        collected = true;
        MissionController.Instance.ObjectiveCompleted(this, false); 
    }
    public bool ShowIndicatorArrow() {
        return true;
    }
    /// <summary>
    /// The reward is the fixed base plus the curve sampled at the player's level, rounded: a base
    /// of 50 and a curve value of 12.6 give 63.
    /// </summary>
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
        return objectiveCircle.Radius - 1; 
    }
    public Vector3 GetCapturePosition()
    {
        return objectiveCircle.transform.position;
    }
}
