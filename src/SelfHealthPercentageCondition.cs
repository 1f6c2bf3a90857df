/*
 * Compares the owning object's health, as a fraction of maxHealth, with TargetPercentage using the
 * configured operator.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "NewCondition", menuName = "Config/ActionCondition/SelfHealthPercentageCondition")]
public class SelfHealthPercentageCondition : ActionCondition
{
    public EComparisonOperator ComparisonOperator;
    private HealthHandler healthHandler;
    public float TargetPercentage = 0.5f;

    public override void Init (GameObject self)
    {
        // The handler is taken from the self passed to Init, and later checks use it whatever self
        // they receive.
        healthHandler = self.GetComponent<HealthHandler> ();
    }

    public override bool IsConditionMet (GameObject self)
    {
        float maxHealth = healthHandler.maxHealth;
        float currentHealth = healthHandler.getHealth ();
        // Example: 75 of 100 health gives 0.75.
        float currentPercentage = currentHealth / maxHealth;

        return Comparison.Compare (currentPercentage, TargetPercentage, ComparisonOperator);
    }
}
