/*
 * Shows one weapon stat as a fill bar with a number. Awake maps each weapon skill type to a
 * localized label and a function that derives the base stat from WeaponSpecs. SetWeaponStat picks
 * the type and weapon. UpdateApperance scales the base by the current, next and maximum upgrade
 * values, and shows a green preview when the given skill would raise the rounded value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WeaponStatBar : MonoBehaviour {

	public Image CurrentFill;
	public Image UpgradeFill;
	public Text StatText;
	public Text StatValue;

	private Dictionary<SkillUpgradeType, WeaponStatsContainer> statContainers;

	private PioneerSkills skills;
	private SkillUpgradeType upgradeType;
	private WeaponSpecs weapon;

	public void Awake() {
		skills = GameData.Instance.getSkills();

		statContainers = new Dictionary<SkillUpgradeType, WeaponStatsContainer>();
		// Keys are PioneerSkills' type objects; Add throws if two of them are equal.
		statContainers.Add(skills.WeaponDamage, new WeaponStatsContainer {
			Name = Localizer.Instance.getLocalizedText("UPGRADE_DAMAGE"),
			GetWeaponBaseStat = (specs) => { return (specs.minDamage + specs.maxDamage) / 2f; }
		});
		statContainers.Add(skills.WeaponCriticalDamage, new WeaponStatsContainer {
			Name = Localizer.Instance.getLocalizedText("UPGRADE_CRITICAL_DAMAGE"),
			GetWeaponBaseStat = (specs) => { return (specs.minDamage + specs.maxDamage) / 2f * specs.critModifier; }
		});
		statContainers.Add(skills.WeaponRange, new WeaponStatsContainer {
			Name = Localizer.Instance.getLocalizedText("UPGRADE_RANGE"),
			GetWeaponBaseStat = (specs) => { return specs.range; }
		});
		statContainers.Add(skills.WeaponRadius, new WeaponStatsContainer {
			Name = Localizer.Instance.getLocalizedText("UPGRADE_RADIUS"),
			GetWeaponBaseStat = (specs) => { return specs.radius; }
		});
		statContainers.Add(skills.WeaponOverheat, new WeaponStatsContainer {
			Name = Localizer.Instance.getLocalizedText("UPGRADE_OVERHEAT"),
			GetWeaponBaseStat = (specs) => { return specs.overheatMaxValue; }
		});
	}

	/// <summary>
	/// Must run after Awake. A type not in the map throws KeyNotFoundException.
	/// </summary>
	public void SetWeaponStat(SkillUpgradeType skillUpgradeType, WeaponSpecs weaponSpecs) {
		upgradeType = skillUpgradeType;
		weapon = weaponSpecs;

		StatText.text = statContainers[upgradeType].Name;

		// Null shows the current value without a preview.
		UpdateApperance(null);
	}

	public void UpdateApperance(Skill skill) {
		PioneerSkills skills = GameData.Instance.getSkills();
		WeaponStatsContainer container = statContainers[upgradeType];
		float baseStat = container.GetWeaponBaseStat(weapon);

		if (upgradeType != skills.WeaponOverheat) {
			// Every stat except overheat is doubled. For example, damage 10–20 gives a base of 15,
			// displayed as 30.
			baseStat = baseStat * 2;
		}

		// With base 30 and upgrade values 0.2 (arg 0) and 0.4 (arg 1), current is 36 and next is
		// 42.
		float currentStat = baseStat * (1 + weapon.getUpgradeValue(upgradeType, 0));
		float upgradedStat = baseStat * (1 + weapon.getUpgradeValue(upgradeType, 1));
		float maxStat = baseStat * (1 + weapon.getMaxUpgradeValue(upgradeType));

		// With a max upgrade of 0.5, the max stat is 45, so the bar fills 36/45 = 0.8.
		CurrentFill.fillAmount = (currentStat / maxStat);

		// A preview needs a visible change after rounding. Going from 36.2 to 36.4 shows none.
		if (skill != null && skill.SkillUpgrades.ContainsKey(upgradeType) && Mathf.RoundToInt(upgradedStat) > Mathf.RoundToInt(currentStat)) {
			UpgradeFill.fillAmount = (upgradedStat / maxStat);
			StatValue.text = Mathf.RoundToInt(upgradedStat).ToString();
			StatValue.color = Color.green;
		}
		else {
			UpgradeFill.fillAmount = 0;
			StatValue.text = Mathf.RoundToInt(currentStat).ToString();
			StatValue.color = Color.white;
		}

	}

}
