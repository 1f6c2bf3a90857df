/*
 * Compares the player's current health, as a fraction of maxHealth, with TargetPercentage using
 * the configured operator.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "NewCondition", menuName = "Config/ActionCondition/PlayerHealthPercentageCondition")]
public class PlayerHealthPercentageCondition : ActionCondition
{
    public EComparisonOperator ComparisonOperator;
    private HealthHandler healthHandler;
    public float TargetPercentage = 0.5f;

    public override void Init (GameObject self)
    {
        // The player's HealthHandler is cached once, so Init must run before any check.
        healthHandler = LevelController.Instance.player.GetComponent<HealthHandler> ();
    }

    public override bool IsConditionMet (GameObject self)
    {
        float maxHealth = healthHandler.maxHealth;
        float currentHealth = healthHandler.getHealth ();
        // This is a fraction, not a percent: 30 of 120 health gives 0.25, which is compared
        // against the default 0.5.
        float currentPercentage = currentHealth / maxHealth;

        return Comparison.Compare (currentPercentage, TargetPercentage, ComparisonOperator);
    }
}
