/*
 * Every 0.3 seconds, picks a random point within 4 units of the start position on the horizontal
 * plane. It hands that point to the TargetChaseHandler on the same object, along with fresh random
 * distance bounds.
 */
using UnityEngine;
using System.Collections;

public class RandomMovement : MonoBehaviour
{
    // Gets a random destination/position nearby.
    private TargetChaseHandler targetChaseHander;

    //this monobehaviors initial position
    private Vector3 initialPosition;


    protected virtual void Start()
    {
        targetChaseHander = GetComponent<TargetChaseHandler>();

        initialPosition = transform.position;

        StartCoroutine(updateDefendTarget());
    }

    IEnumerator updateDefendTarget()
    {
        while (true)
        {
            Vector3 randomOffset = Random.insideUnitSphere * 4;
            randomOffset.y = 0;

            // The integer overload excludes the upper bound, so both values are 2 or 3.
            targetChaseHander.minDistance = Random.Range(2, 4);
            targetChaseHander.maxDistance = Random.Range(2, 4);
            targetChaseHander.setTarget(initialPosition + randomOffset);

            transform.position += new Vector3(0, 0, 0.0001f);

            yield return new WaitForSeconds(0.3f);
        }
    }
}
