/*
 * Weapon pickup: activating it equips the configured weapon on the player's ShootingHandler, and
 * deactivate switches back to the default player weapon. Each swap hides this object.
 */
using UnityEngine;

public class EquipWeapon : Activatable
{
    public WeaponIds weaponId;
    GameObject target;

    public override Vector3[] getSpawnPosition()
    {
        return new Vector3[] { new Vector3() };
    }

    void changeTargetWeapon(WeaponIds id)
    {
        // The player is looked up once and cached for later swaps.
        if (target == null)
        {
            target = GameObject.FindWithTag("Player");
        }

        ShootingHandler shootingHandler = target.GetComponent<ShootingHandler>();

        if (shootingHandler)
        {
            shootingHandler.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(id));
        }
        else
        {
            // Without a ShootingHandler only a warning is logged, but the object is still hidden
            // below.
            Debug.LogWarning("No ShootingHandler set for " + target);
        }

        this.gameObject.SetActive(false);
    }

    public override void activate(float end)
    {
        base.activate(end);

        changeTargetWeapon(weaponId);
    }

    public override void deactivate()
    {
        changeTargetWeapon(WeaponIds.WEAPON_PLAYER_DEFAULT);
    }
}
