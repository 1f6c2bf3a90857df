/*
 * Reads touch input each frame and tests each finished touch against swipe limits. A touch must
 * end within 0.25 seconds of starting and travel more than 50 pixels from where it began. The
 * start position and time sit in single fields shared by all touches, so a new touch overwrites
 * them.
 */
using UnityEngine;

public class SwipeScript : MonoBehaviour
{

    Vector2 fingerStartPos = Vector2.zero;

    float fingerStartTime = 0.0f;
    bool isSwipe = false;
    /// <summary>
    /// Limits are in screen pixels and seconds. A touch ending 0.2 s after it began and 80 px away
    /// passes both limits; one taking 0.3 s does not.
    /// </summary>
    float minSwipeDist = 50;
    float maxSwipeTime = 0.25f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {

                    case TouchPhase.Began:
                        /* this is a new touch */
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        break;

                    case TouchPhase.Canceled:
                        /* The touch is being canceled */
                        isSwipe = false;
                        break;

                    case TouchPhase.Ended:


                        float gestureTime = Time.time - fingerStartTime;
                        // Straight-line distance from start to end, whatever path the finger took.
                        float gestureDist = (touch.position - fingerStartPos).magnitude;

                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                        }
                        break;
                    case TouchPhase.Moved:
                        break;
                    case TouchPhase.Stationary:
                        break;
                }
            }
        }


    }
}
