/*
 * Compares the straight-line distance between self and the player with TargetDistance, using the
 * configured operator.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "NewCondition", menuName = "Config/ActionCondition/DistanceToPlayerCondition")]
public class DistanceToPlayerCondition : ActionCondition
{
    public EComparisonOperator ComparisonOperator;
    private GameObject player;
    public float TargetDistance = 10.0f;

    public override void Init (GameObject self)
    {
        // The player is cached here, so Init must run before any check and the player must already
        // exist at that point.
        player = LevelController.Instance.player;
    }

    public override bool IsConditionMet (GameObject self)
    {
        Vector3 playerPosition = player.transform.position;
        Vector3 selfPosition = self.transform.position;
        float currentDistance = Vector3.Distance (playerPosition, selfPosition);

        return Comparison.Compare (currentDistance, TargetDistance, ComparisonOperator);
    }
}
