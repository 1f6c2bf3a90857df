using UnityEngine;

/// <summary>
/// Drives a hook line that grows along its local z axis in a sine wave, then shrinks back and
/// deactivates the object; the collider follows the line tip so contacts happen at the tip.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(LineRenderer))]
public class HookMovement : MonoBehaviour
{
	/// <summary>
	/// Invoked at most once per StartSpreading, because isPulling blocks later player contacts
	/// until the next launch.
	/// </summary>
	public System.Action<LineRenderer> OnPlayerGrab; // event that notifies player to be grabbed by hook lineRenderer

	// Class variables
	private float spreadingDistance; // Length of line, how far is it going from hook
	private float spreadingDuration; // How long should spreading last
	private float shrinkingDuration; // How long should grabbing and retracting last
	private float grabDistance;      // Length of line after grabbing enemy

	// objects needed for spreading and retracting
	private LineRenderer lineRenderer; // Line behind Aoi
	private BoxCollider boxCollider;   // Collider that goes along with the line
	private GameObject parent;         // this object's parent (to follow)

	private Vector3 movementVector; // saved vector from setted or looked point
	private Vector3[] positionsToGo; // Positions that the line is following
	private int endNum;   // Max progress in line
	private int stopNum;  // When "grabbing" enemy line doesn't need to go all the way to end, needs to stop sometimes

	// Mechanisms for movement and shrinking smoothly
	private bool isSpreading;
	private bool isShrinking;
	private float startTimestamp;

	private bool isPulling;

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        boxCollider = GetComponent<BoxCollider>();
    }

    private void FixedUpdate()
    {
        // Runs each physics step so the hook keeps following the parent and the collider sits at
        // the current tip before trigger checks.
        setTransformPositionAndRotation();
		setColliderPosition();
    }

    void Update()
	{
		if (isSpreading)
		{
			spread();
        }
		if (isShrinking)
		{
			shrink();
		}
	}

	/*
	 * Spread line according to given vector.
	 * If line spread all the way, turns on shrinking
	 */
	private void spread()
	{
		// if all spread up
		if (Time.time - startTimestamp >= spreadingDuration)
		{
			startShrinking();
		}
		else
		{
			// One point is added per frame, so the point count depends on frame rate; the sine
			// sway scales with the point count, widening toward the tip.
			lineRenderer.numPositions++;
			lineRenderer.SetPosition(lineRenderer.numPositions - 1, new Vector3(
				Mathf.Sin(Time.time * 10f) * lineRenderer.numPositions * .1f, 0.5f,
				Mathf.Lerp(0, spreadingDistance, (Time.time - startTimestamp) / spreadingDuration)));
		}
	}

	/*
	 * Takes out position in your line along the time.
	 * If has fully shrank to starting point, everything is turned off
	 */
	private void shrink()
	{
		// if all shrank up
		if (Time.time - startTimestamp >= shrinkingDuration)
		{
			lineRenderer.numPositions = 0;
			isShrinking = false;
			gameObject.SetActive(false);
		}
		else
		{
			// Lerp it
			int nextPosNum = Mathf.RoundToInt(Mathf.Lerp(endNum, stopNum, (Time.time - startTimestamp)/shrinkingDuration));
			// Shrinking only ever removes points, and a negative count is never applied.
			if (!(lineRenderer.numPositions == nextPosNum) && nextPosNum >= 0)
			{
				// Remove positions
				lineRenderer.numPositions = nextPosNum;
            }
		}
	}
	
	/*
	 * Initializes shrink()
	 */
	private void startShrinking()
	{
		startTimestamp = Time.time;
		endNum = lineRenderer.numPositions;
		// stopNum is grabDistance converted from world units to line points using the tip's
		// distance along z, and never exceeds endNum so shrinking only removes points.
		float tipDistance = endNum > 0 ? lineRenderer.GetPosition(endNum - 1).z : 0f;
		stopNum = tipDistance > 0f ? Mathf.Min(endNum, Mathf.RoundToInt((endNum * grabDistance) / tipDistance)) : 0;
		isSpreading = false;
		isShrinking = true;
    }

    private void setTransformPositionAndRotation()
    {
        Vector3 r = parent.transform.position + movementVector * 2f;
        // Height is pinned to 0.5 so the hook stays level regardless of the parent height.
        r.y = 0.5f;
        transform.position = r;
        Vector3 relativePos = r + movementVector;
        relativePos.y = r.y;
        transform.LookAt(relativePos);
    }

	private void setColliderPosition()
    {
        if (lineRenderer.numPositions > 0)
        {
            boxCollider.center = lineRenderer.GetPosition(lineRenderer.numPositions - 1);
        }
    }

	/*
	 * Main method to be called to start spreading the line in initialized direction
	 */
	public void StartSpreading(GameObject parent, Vector3 movementVector)
	{
		this.movementVector = movementVector;
		// Overwriting y here means the direction keeps a fixed vertical part of 0.5, which also
		// offsets the placement distance in setTransformPositionAndRotation.
		this.movementVector.y = 0.5f;
		this.parent = parent;

        setTransformPositionAndRotation();

		startTimestamp = Time.time;
		// Clears any previous line so a relaunch starts from the hook.
		lineRenderer.numPositions = 0;
		isSpreading = true;
		isPulling = false;
	}

	public void SetSpreadingDuration(float duration)
	{
		// Settings are frozen during a cycle because spread and shrink read them every frame.
		if (isSpreading || isShrinking)
		{
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
			return;
		}
		this.spreadingDuration = duration;
	}

	public void SetShrinkingDuration(float duration)
	{
		if (isSpreading || isShrinking)
		{
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
			return;
		}
		this.shrinkingDuration = duration;
	}

	public void SetSpreadingDistance(float distance)
	{
		if (isSpreading || isShrinking)
		{
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
			return;
		}
		this.spreadingDistance = distance;
	}

	public void SetGrabDistance(float distance)
	{
		if (isSpreading || isShrinking)
		{
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
			return;
		}
		this.grabDistance = distance;
	}

	/*
	 * Grabs the player on contact and stops spreading when anything but an enemy or bullet is hit
	 */
	private void OnTriggerEnter(Collider collider)
	{
		// Only the first player contact per launch grabs; the line keeps moving afterwards.
		if ((collider.tag == "Player") && !isPulling)
		{
			// Notify player that he is getting pulled
			if (OnPlayerGrab != null)
			{
				OnPlayerGrab(lineRenderer);
			}
			isPulling = true;
		}

		// Stop spreading if needed
		if (isSpreading && !isShrinking && !collider.tag.Equals("Enemy")
					   && !collider.tag.Equals("Bullet"))
		{
			startShrinking();
		}
	}
}
