/*
 * Shows the name of the currently chosen player weapon, reloads its specs when the weapon index
 * changes, and then calls updateStats.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsPanelUpdater : MonoBehaviour {

	public StatsPanel[] panels;
	public Text currentWeaponName;
	public WeaponSpecs currentWeaponSpecs;
	
	/// <summary>
	/// Set in Start; until then updateStats returns immediately.
	/// </summary>
	private bool _initDone = false;

	private void Start() {
		_initDone = true;
		for (int i=0; i<3; i++) {
			switch (i) {
			case 0:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT);
				break;
			case 1:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_FLAMER);
				break;
			case 2:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_SHOTGUN);
				break;
			case 3:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_LAUNCHER);
				break;
			default:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT);
				break;
			}
		}
		// Whatever the loop above assigns, the default weapon is set here, so Start always
		// displays the default weapon.
		currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT);
		currentWeaponName.text = currentWeaponSpecs.name;
		updateStats();
	}
	
	public void changePlayerWeaponSpec(int weaponIndex){
		
		// Index 0 selects the default weapon, 1 the flamer and 2 the launcher; any other index
		// falls back to the default.
		switch(weaponIndex){
			case 0:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT);
				break;
			case 1:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_FLAMER);
				break;
			case 2:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_LAUNCHER);
				break;
			default:
				currentWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT);
				break;
		}
		
		currentWeaponName.text = currentWeaponSpecs.name;
		
		updateStats();
	}
	
	public void updateStats() {
		if (!_initDone) {
			return;
		}
	}
}
