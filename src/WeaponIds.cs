/// <summary>
/// Ids of the WeaponConfig list: the player's weapons and the enemies' weapons.
/// </summary>
public enum WeaponIds
{
    WEAPON_PLAYER_DEFAULT,
    WEAPON_PLAYER_FLAMER,
    WEAPON_PLAYER_SHOTGUN,
    WEAPON_PLAYER_HAND_CANNON,
    WEAPON_PLAYER_LASER_GUN,
    WEAPON_PLAYER_TESLA_GUN,
    WEAPON_PLAYER_LAUNCHER,
    WEAPON_ENEMY_DEFAULT,
    WEAPON_ENEMY_MELEE,
    WEAPON_ENEMY_FREEZING,
    WEAPON_ENEMY_HOMING,
    WEAPON_ENEMY_SINE
}
