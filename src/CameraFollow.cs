/*
 * Places the camera above the player each frame and aims it at the player's ground point plus a
 * look-ahead offset. Start caches the player's HealthHandler and the LevelGenerator's limit
 * polyline, and Update depends on both. SetCameraGameOffset is started from outside. It eases the
 * height and side offsets to their game values and then lets Update re-aim the look-ahead along
 * player.forward each frame. Update also adds shake, lowers the camera after death, and eases the
 * look-ahead toward a point clamped against the nearest limit segment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CameraFollow : MonoBehaviour
{
    public float xOffset;
    public float yOffset;
    public float yEndOffset;
    public float zOffset;
    public float forwardOffset;
    public float endRotPerSecond;
    public float endDescendPerSecond;

    public LevelGenerator levelGen;
    public Transform player;
    public GameObject playerObject;

    private bool isIntroFinished = false;
    private float _rotation;
    private const float INTRO_OFFSET_Y = 10.0f;
    private const float GAME_OFFSET_Y = 17.5f;
    private const float INTRO_OFFSET_X = -4.0f;
    private const float GAME_OFFSET_X = -12.0f;
    private Vector3 _wantedOffset = new Vector3(0, 0, 0);
    private Vector3 _limitedOffset = Vector3.zero;

    public float shaking;
    private Coroutine _shakeRoutine;
    private HealthHandler _playerHealth;
    private List<Vector2> _limits;

    private Vector2 _playerLastPos;

    // Use this for initialization
    void Start()
    {
        // Only the value that matches the camera's projection mode takes effect.
        GetComponent<Camera>().orthographicSize = INTRO_OFFSET_Y;
        GetComponent<Camera>().fieldOfView = 32.5f;
        xOffset = INTRO_OFFSET_X;
        yOffset = INTRO_OFFSET_Y;
        // Update reads this every frame, so the player needs a HealthHandler.
        _playerHealth = player.gameObject.GetComponent<HealthHandler>();
        _rotation = 0f;
        if (levelGen != null)
        {
            // Without a LevelGenerator, _limits stays null and the look-ahead is never clamped.
            _limits = levelGen.getCameraLimits();
        }
    }

    public void shake(float time, float amount)
    {
        shaking = amount;
        if (_shakeRoutine != null)
        {
            // Stopping the old timer lets the latest call's duration decide when shaking returns
            // to zero.
            StopCoroutine(_shakeRoutine);
        }
        _shakeRoutine = StartCoroutine(stopShaking(time));
    }

    private IEnumerator stopShaking(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        shaking = 0f;
    }

    public IEnumerator SetCameraGameOffset()
    {
        yield return new WaitForSecondsRealtime(0.5f);
		float stepX = 0f, stepY = 0f;
        Vector3 targetOffset = player.forward * forwardOffset;
        _wantedOffset = targetOffset;
        // Both steps grow by 0.8 per second of scaled time, so the climb takes about 1.25 s. Lerp
        // clamps at 1, which sets yOffset to exactly 17.5 and ends the loop.
        while (yOffset < GAME_OFFSET_Y)
        {
            yield return null;
            xOffset = Mathf.Lerp(INTRO_OFFSET_X, GAME_OFFSET_X, stepX);
            yOffset = Mathf.Lerp(INTRO_OFFSET_Y, GAME_OFFSET_Y, stepY);

            stepX += 0.8f * Time.deltaTime;
            stepY += 0.8f * Time.deltaTime;
        }
        yield return new WaitForSecondsRealtime(0.5f);
        isIntroFinished = true;
        yield break;
	}

	// Update is called once per frame
	void Update ()
    {
        if (_playerHealth.isDead())
        {
            // Once the intro has finished, a zero forwardOffset zeroes the look-ahead. The camera
            // drops at twice endDescendPerSecond until it is no longer above yEndOffset.
            forwardOffset = 0;
            if (yOffset > yEndOffset)
            {
                yOffset -= Time.deltaTime * endDescendPerSecond * 2;
            }
            _rotation += Time.deltaTime * endRotPerSecond * 2;
        }

        float usedShaking = shaking;
        if (Time.timeScale <= 0.1f)
        {
            usedShaking = 0f;
        }

        float positionX = player.position.x + xOffset + UnityEngine.Random.Range(-usedShaking, usedShaking);
        float positionZ = player.position.z + zOffset + UnityEngine.Random.Range(-usedShaking, usedShaking);

        if (isIntroFinished)
        {
            var targetOffset = player.forward * forwardOffset;
            _wantedOffset = targetOffset;
        }

        var wantedPosition = new Vector2(player.position.x + _wantedOffset.x, player.position.z + _wantedOffset.z);
        Vector2 limitedPosition = Vector2.zero;
        int minDiffIndex = -1;
        float minDistance = float.MaxValue;
        // Find closest points to limiting lines
        for (int i = 1; _limits != null && i < _limits.Count; ++i)
        {
            // One is close enough
            if (Mathf.Abs(_limits[i].x - player.position.x) > INTRO_OFFSET_Y ||
                Mathf.Abs(_limits[i].y - player.position.z) > INTRO_OFFSET_Y)
            {
                continue;
            }

            // Each segment runs from point i-1 to point i. The projection nearest to
            // wantedPosition wins, and its end index is kept in minDiffIndex.
            var point = getPointOnSegment(_limits[i - 1], _limits[i], wantedPosition);
            var diff = wantedPosition - point;
            float dist = diff.sqrMagnitude;
            if (dist < minDistance)
            {
                limitedPosition = point;
                minDistance = dist;
                minDiffIndex = i;
            }
        }

        // Find our place on the picked line
        float wantedSign = 1;
        if (minDiffIndex > 0)
        {
            var n1 = (wantedPosition - _limits[minDiffIndex]).normalized;
            var n2 = (_limits[minDiffIndex - 1] - _limits[minDiffIndex]).normalized;
            // The cross product of n2 and n1 gives the side of the line. With end (0,0) and start
            // (1,0), wanted (0,1) gives 1 and is allowed, while wanted (0,-1) gives -1 and is
            // clamped. Mathf.Sign(0) is 1, so the line itself counts as allowed.
            wantedSign = n1.x * -n2.y + n1.y * n2.x;
        }

        if (Mathf.Sign(wantedSign) < 0)
        {
            // Trying to go beyond, go only that far as possible
            var playerPos2D = new Vector2(player.position.x, player.position.z);
            Vector3 wantedOffset = new Vector3(limitedPosition.x - playerPos2D.x, _wantedOffset.y, limitedPosition.y - playerPos2D.y);
            // Each frame closes smoothDeltaTime of the remaining gap, about 1/60 of it at 60 fps.
            _limitedOffset = Vector3.MoveTowards(_limitedOffset, wantedOffset,
                Time.smoothDeltaTime * Vector3.Distance(_limitedOffset, wantedOffset));

            var limitedDir = limitedPosition - wantedPosition;
            var playerDir = playerPos2D - _playerLastPos;
            // limitedDir points back inside, and wantedMultip is last frame's player movement
            // along it. When that value is negative, the offset shifts inward by the same distance
            // so the camera holds at the limit.
            var wantedMultip = (limitedDir.x * playerDir.x + limitedDir.y * playerDir.y) / limitedDir.magnitude;
            if (wantedMultip < 0)
            {
                _limitedOffset -= (limitedDir.normalized).v2To3() * wantedMultip;
            }
        }
        else
        {
            // we can go where we want to
            _limitedOffset = Vector3.MoveTowards(_limitedOffset, _wantedOffset,
                2 * Time.smoothDeltaTime * Vector3.Distance(_limitedOffset, _wantedOffset));
        }

        // Stored after use, so next frame's playerDir is exactly one frame of movement.
        _playerLastPos = player.position.v3To2();

        transform.position = new Vector3(positionX + _limitedOffset.x,
                                             player.position.y + yOffset,
                                             positionZ + _limitedOffset.z);
                                  

		transform.LookAt(new Vector3(player.position.x + _limitedOffset.x, player.position.y, player.position.z + _limitedOffset.z));
	}
    /// <summary>
    /// Returns the closest point to p on segment s1–s2, or s1 when both ends coincide. With s1
    /// (0,0) and s2 (4,0), p (1,5) gives t 0.25 and (1,0), and p (6,3) clamps t from 1.5 to 1,
    /// giving (4,0).
    /// </summary>
    private Vector2 getPointOnSegment(Vector2 s1, Vector2 s2, Vector2 p)
    {
        var seg = s1 - s2;
        float segSqr = seg.sqrMagnitude;
        if (segSqr == 0f)
        {
            return s1;
        }

        float t = Mathf.Max(0f, Mathf.Min(1f, Vector2.Dot(p - s1, s2 - s1) / segSqr));

        return s1 + t * (s2 - s1);
    }
}
