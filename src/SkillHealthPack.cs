/*
 * Activatable that attaches to the player and restores a fraction of the player's max health,
 * spread evenly over a healing time. The last frame adds whatever per-frame rounding left short,
 * so the total healed equals the computed amount. If the robot-heal skill is owned, it also heals
 * the robot companion the full amount at once. Amounts and durations come from base fields plus
 * skill values.
 */
using UnityEngine;

public class SkillHealthPack : Activatable
{
    public float baseHealthIncreasePercentage;
    private HealthHandler _healthHandler;
    public float baseHealingTime;
    private float _actualHealAmount;
    private float _actualHealingTime;
    private float _startHealingTime;
    private float _howMuchAlreadyHealed;

    public float getHealthIncreasePercentage(int levelOffset = 0)
    {
        string skillId = GameData.Instance.getSkills().HealthPackIncreaseHeal.Id;
        // Returns a fraction that activate multiplies by max health: 0.25 of 200 heals 50.
        return baseHealthIncreasePercentage + GameData.Instance.getSkillValue(skillId, levelOffset, GameData.Instance.getSkills().HealIncreaseUpgrade);
    }

    public float getActualHealingTime(int levelOffset = 0)
    {
        string skillId = GameData.Instance.getSkills().HealthPackFasterHealing.Id;
        // The skill value shortens the base healing time by subtraction.
        return baseHealingTime - GameData.Instance.getSkillValue(skillId, levelOffset, GameData.Instance.getSkills().FasterHealingUpgrade);
    }

    public override Vector3[] getSpawnPosition()
    {
        return new Vector3[] { Vector3.zero };
    }

    public override void activate(float end)
    {
        if (_healthHandler == null) {
            _healthHandler = GameObject.FindWithTag("Player").GetComponent<HealthHandler>();
        }

        // Parented to the player at zero offset so it follows the player.
        transform.SetParent(_healthHandler.gameObject.transform);
        transform.localPosition = Vector3.zero;
        base.activate(end);

        _actualHealAmount = _healthHandler.getMaxHealth() * getHealthIncreasePercentage();
        _actualHealingTime = getActualHealingTime();

        Skill robotHealSkill = GameData.Instance.getSkills().HealthPackRobotHeal;
        if (GameData.Instance.getSkillLevel(robotHealSkill.Id) > 0)
        {
            GameObject robotFriend = GameObject.Find("RobotFriend1(Clone)");
            if (robotFriend)
            {
                // Negative damage of type heal restores the whole amount in one hit.
                robotFriend.GetComponent<HealthHandler>().getHit(Vector3.zero, -_actualHealAmount, DamageType.TYPE_HEAL, null);
            }
        }

        _howMuchAlreadyHealed = 0;
        _startHealingTime = Time.time;
    }

    protected override void Update()
    {
        base.Update();

        if (_actualHealingTime > Time.time - _startHealingTime)
        {
            // Heals at an even per-second rate: 50 over 5 s is 10 per second, multiplied by the
            // frame time.
            float amountHealedFrame = (_actualHealAmount / _actualHealingTime) * Time.deltaTime;
            _howMuchAlreadyHealed += amountHealedFrame;
            _healthHandler.getHit(Vector3.zero, -amountHealedFrame, DamageType.TYPE_HEAL, null);
        }
        else if (_actualHealAmount - _howMuchAlreadyHealed > 0)
        {
            // After the time has passed, any remainder is healed at once, and the counter is set
            // to the full amount so this runs only once.
            _healthHandler.getHit(Vector3.zero, -(_actualHealAmount - _howMuchAlreadyHealed), DamageType.TYPE_HEAL, null);
            _howMuchAlreadyHealed = _actualHealAmount;
        }
    }

    public override void deactivate()
    {
        gameObject.SetActive(false);
    }
}
