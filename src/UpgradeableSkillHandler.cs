/*
 * Draws one upgradeable skill card and handles its upgrade button. UpdateApperance reads the
 * skill's level and token count from GameData and the skill's price list. It derives progress
 * within the current tier and sets every label, color, material, lock icon, arrow and button from
 * those values. select and deselect toggle a shared isSelected flag, animate the card's scale and
 * redraw it; while selected, the card shows the upgrade price instead of the token count.
 * upgradeSkill spends coins, raises the level, adds XP, redraws, plays fireworks and raises
 * SkillUpgraded. Analytics sends go through private events that are subscribed only between
 * OnEnable and OnDisable.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UpgradeableSkillHandler : MonoBehaviour {
  // Images
  public Text levelText;
  public Text tokenText;
  public Text priceText;
  public Text nameText;
  public Text rarityText;
  public Text descriptionText;
  public Text multipleAmountText;
  public Image itemIconImage;
  public Image secondaryIconImage;
  public Image fillBarParent;
  public Image tokenProgressFill;
  public List<Image> rarityImages;
  // Sounds
  public SoundIds upgradeSound;
  public SoundIds maxUpgradeSound;
  // Misc
  public GameObject upgradeButton;
  public GameObject lockIcon;
  public Image upgradeArrow;
  public Image background;
  public GameObject glowEffect;
  public GameObject SelectedEffect;
  [HideInInspector]
  public Skill skill;

  public event Action SkillUpgraded;

  private bool isSelected = false;
  private int multipleAmount;
  /// <summary>
  /// Token span of the tier being bought, stored by each UpdateApperance and read as tokensSpent
  /// when the upgrade analytics event is sent.
  /// </summary>
  private int displayedTokenCostForSWRVE;

  /// <summary>
  /// Invoked by upgradeSkill; they have subscribers only while the component is enabled, so no
  /// analytics are sent from a disabled card.
  /// </summary>
  private event Action skillsEventUpgrade;
  private event Action skillsEventUnlock;

  /// <summary>
  /// Shared by every card; the first Awake loads both, and later instances reuse them.
  /// </summary>
  static private Material activeMaterial;
  static private Material grayedOutMaterial;

  protected virtual void Awake() {
    if (activeMaterial == null) {
      grayedOutMaterial = Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material;
      activeMaterial = Resources.Load("Materials/UI/UIDefaultMaterial") as Material;
    }

    // The click listener is added once per instance here and is not removed in OnDisable.
    if (upgradeButton) {
      upgradeButton.GetComponent<Button>().onClick.AddListener(upgradeSkill);
    }
  }

  protected virtual void OnEnable() {
    UpdateApperance();
    // Each OnEnable adds one handler and each OnDisable removes it, so the events never hold
    // duplicates across enable cycles.
    skillsEventUpgrade += SendEventSkillsUpgrade;
    skillsEventUnlock += SendEventSkillUnlock;
  }

  protected virtual void OnDisable() {
    skillsEventUpgrade -= SendEventSkillsUpgrade;
    skillsEventUnlock -= SendEventSkillUnlock;
  }

  /// <summary>
  /// Assigning the same skill again does not redraw.
  /// </summary>
  public void setSkill(Skill skill) {
    if (this.skill != skill) {
      this.skill = skill;
      UpdateApperance();
    }
  }

  public void UpdateApperance() {
    // A card with no skill assigned keeps whatever it last showed.
    if (!skill) {
      return;
    }
    PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);

    int currentSkillLevel = GameData.Instance.getSkillLevel(skill.Id);
    int maxSkillLevel     = skill.Levels;
    int tokensCount       = GameData.Instance.getTokenCount(skill.Id);

    // Thresholds are treated as cumulative totals, and the display shows progress within the
    // current tier. For example, with 10 tokens needed for the current level, 30 for the next and
    // 18 owned, the card shows "8 / 20" and a fill of 0.4. At level 0, the lower threshold is
    // looked up for level -1.
    int tokensForNextLevel         = specs.getRequiredTokensAtLevel(currentSkillLevel);
    int tokenForCurrentLevel       = specs.getRequiredTokensAtLevel(currentSkillLevel - 1);
    int displayCurrentTokens       = tokensCount       - tokenForCurrentLevel;
    int displayTokensForNextLevel  = tokensForNextLevel - tokenForCurrentLevel;

    // Kept for SendEventSkillsUpgrade, which runs before the level increases, so it reports the
    // span of the tier actually bought.
    displayedTokenCostForSWRVE = displayTokensForNextLevel;

    // Update visuals
    tokenProgressFill.fillAmount = (float)displayCurrentTokens / (float)displayTokensForNextLevel;
    Color rarityColor = ListConfig<ColorSpecs, ColorIds>.getSpecs(specs.rarityColor).color;

    if (nameText) {
      nameText.text = skill.GetName();
    }

    if (descriptionText) {
      descriptionText.text = skill.GetShortDescription();
    }

    // The label is set from the price list id. Any other id leaves the previous text in place, but
    // the color is still applied.
    if (rarityText) {
      if (specs.id == PriceListIds.LIST_PRICE_COMMON) {
        rarityText.text = Localizer.Instance.getLocalizedText("RARITY_COMMON");
      }

      if (specs.id == PriceListIds.LIST_PRICE_RARE) {
        rarityText.text = Localizer.Instance.getLocalizedText("RARITY_RARE");
      } else if (specs.id == PriceListIds.LIST_PRICE_EPIC) {
        rarityText.text = Localizer.Instance.getLocalizedText("RARITY_EPIC");
      } else if (specs.id == PriceListIds.LIST_PRICE_GALACTIC) {
        rarityText.text = Localizer.Instance.getLocalizedText("RARITY_GALACTIC");
      }

      rarityText.color = rarityColor;
    }

    if (multipleAmountText) {
      // The value comes from SetMultipleAmount and appears only on the next redraw.
      multipleAmountText.text = "x <size=50>" + multipleAmount + "</size>";
    }

    itemIconImage.sprite = skill.Icon;
    if (secondaryIconImage) {
      if (skill.SecondaryIcon) {
        secondaryIconImage.sprite = skill.SecondaryIcon;
        secondaryIconImage.enabled = true;
      } else {
        secondaryIconImage.enabled = false;
      }
    }
    for (int i = 0; i < rarityImages.Count; i++) {
      rarityImages[i].color = rarityColor;
    }

    levelText.text = Localizer.Instance.getLocalizedText("TOKENS_TIER") + " " + currentSkillLevel.ToString();
    tokenText.text = displayCurrentTokens + " / " + displayTokensForNextLevel;
    // Zero or negative tokens take precedence over the max-level state. A locked skill then
    // overwrites both the level text and the token text below.
    if (tokensCount <= 0) {
      tokenText.text = Localizer.Instance.getLocalizedText("MAIN_BRIEFT_NOT_FOUND");
      tokenProgressFill.fillAmount = 0f;
    } else if (currentSkillLevel == maxSkillLevel) {
      tokenProgressFill.fillAmount = 1f;
      tokenText.text = Localizer.text("VALUE_MAX");
    }
    bool skillLocked = GameData.Instance.getPlayerLevel() < skill.LevelRequirement;
    if (lockIcon) {
      lockIcon.SetActive(skillLocked);
    }
    if (skillLocked) {
      levelText.text = Localizer.Instance.getLocalizedText("ITEM_LOCKED");
      tokenText.text = string.Format(Localizer.Instance.getLocalizedText("UNLOCK_AT_LEVEL"), skill.LevelRequirement);
    }

    Color GrayColor = new Color(0.5f, 0.5f, 0.5f);
    // Graying uses tokensCount == 0, while the not-found text above uses <= 0.
    bool drawGray = skillLocked || tokensCount == 0;
    itemIconImage.material = drawGray ? grayedOutMaterial : activeMaterial;
    itemIconImage.color = drawGray ? GrayColor : Color.white;
    if (secondaryIconImage) {
      secondaryIconImage.material = drawGray ? grayedOutMaterial : activeMaterial;
      secondaryIconImage.color = drawGray ? GrayColor : Color.white;
    }

    // The arrow appears when owned tokens reach the next cumulative threshold and the skill is
    // below max level. For example, 30 tokens against a threshold of 30 at level 2 of 5 shows the
    // arrow.
    bool showArrow = (tokensCount >= tokensForNextLevel) && (currentSkillLevel < maxSkillLevel);

    // The button is hidden first and turned back on only in the selected branch below, so
    // unselected cards never show it.
    if (upgradeButton) {
      upgradeButton.SetActive(false);
    }

    upgradeArrow.gameObject.SetActive(showArrow);
    tokenProgressFill.color = showArrow ? new Color(0.2f, 0.67f, 0.06f) : new Color(0.1f, 0.5f, 0.8f);

    // Requires both selection and a priceText. At level 0 the button reads unlock; otherwise it
    // reads upgrade. The price shown is for the current level, the same value upgradeSkill
    // charges.
    if (isSelected && priceText) {
      upgradeButton.SetActive(showArrow);
      upgradeButton.GetComponentInChildren<Text>(true).text = currentSkillLevel == 0 ? Localizer.text("BUTTON_UNLOCK") : Localizer.text("BUTTON_UPGRADE");
      if (showArrow) {
        tokenText.gameObject.SetActive(false);
        priceText.gameObject.SetActive(true);
        priceText.text = specs.getPriceAtLevel(currentSkillLevel).ToString();
      } else {
        priceText.gameObject.SetActive(false);
        tokenText.gameObject.SetActive(true);
      }
    } else if (priceText) {
      priceText.gameObject.SetActive(false);
      tokenText.gameObject.SetActive(true);
    }

    if (SelectedEffect) {
      SelectedEffect.SetActive(isSelected);
    }

    // A skill whose category matches none of the three keeps its previous background color.
    if (drawGray) {
      background.color = GrayColor;
    } else if (skill.Category == GameData.Instance.getSkills().PassiveSkill) {
      background.color = new Color(0f, 0.7f, 1f);
    } else if (skill.Category == GameData.Instance.getSkills().ActiveSkill) {
      background.color = new Color(0f, 1f, 0.13f);
    } else if (skill.Category == GameData.Instance.getSkills().WeaponSkill) {
      background.color = new Color(0.87f, 0.02f, 0.2f);
    }

    tokenText.color = drawGray ? GrayColor : Color.white;
    levelText.color = drawGray ? GrayColor : rarityColor;
    fillBarParent.enabled = !drawGray;
    glowEffect.SetActive(specs.id != PriceListIds.LIST_PRICE_COMMON && !drawGray);

    // This overrides the level text set above and pushes current XP plus the gain to the top bar.
    // deselect resets the top bar to 0.
    if (isSelected && showArrow) {
      levelText.text = "+" + specs.getXpGain() + " XP";
      levelText.color = Color.cyan;
      GameData.Instance.setTopBarUpgradedXp(GameData.Instance.getPlayerXp() + specs.getXpGain());
    }
  }

  /// <summary>
  /// Only acts on a change of state: scales the card back to 1, redraws it, and clears the
  /// projected XP on the top bar.
  /// </summary>
  public void deselect() {
    if (isSelected) {
      isSelected = false;
      animateScale(1f);
      UpdateApperance();
      GameData.Instance.setTopBarUpgradedXp(0);
    }
  }

  /// <summary>
  /// Only acts on a change of state: scales the card to 1.1 and redraws it, which shows the price
  /// and the XP preview.
  /// </summary>
  public void select() {
    if (!isSelected) {
      isSelected = true;
      animateScale(1.1f);
      UpdateApperance();
    }
  }

  /// <summary>
  /// Does not redraw; call UpdateApperance afterwards to show the new amount.
  /// </summary>
  public void SetMultipleAmount(int amount) {
    multipleAmount = amount;
  }

  /// <summary>
  /// Stops any running scale tween first so quick toggles do not stack. It then scales locally to
  /// the target over 0.3 s after a 0.02 s delay.
  /// </summary>
  private void animateScale(float targetScale) {
    iTween.Stop(gameObject, "scale");
    iTween.ScaleTo(gameObject, iTween.Hash("scale",    Vector3.one * targetScale,
                                           "time",     0.3f,
                                           "islocal",  true,
                                           "delay",    0.02f));
  }

  /// <summary>
  /// Only coins are checked here; tokens are not. The button is shown only when showArrow holds. If
  /// coins fall short, nothing happens.
  /// </summary>
  private void upgradeSkill() {

    int currentSkillLevel = GameData.Instance.getSkillLevel(skill.Id);
    int price = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices).getPriceAtLevel(currentSkillLevel);

    if (price <= GameData.Instance.getCoins()) {
      // Send SWRVE event
      if (currentSkillLevel > 0 && skillsEventUpgrade != null) {
        skillsEventUpgrade();
      }
      if (currentSkillLevel == 0 && skillsEventUnlock != null) {
        skillsEventUnlock();
      }


      GameData.Instance.increaseSkillLevel(skill.Id, 1);
      GameData.Instance.spendCoins(price);
      PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);
      if (specs != null) {
        GameData.Instance.addXp(specs.getXpGain());
      }
      // Redrawing after the level change updates the tier, the token span and the button for the
      // next purchase.
      UpdateApperance();
      GameObject particle = (GameObject)Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks"), gameObject.transform);
      particle.transform.localPosition = new Vector3(0, 0, -50);
      ParticleSystem particleSystem = particle.GetComponent<ParticleSystem>();
      // The seed is changed while the system is stopped, then it is played again, so repeated
      // fireworks differ.
      particleSystem.Stop();
      particleSystem.useAutoRandomSeed = false;
      particleSystem.randomSeed = (uint)UnityEngine.Random.Range(0, Int32.MaxValue);
      particleSystem.Play();

      // WeaponMenuUpdater uses this event to refresh its stat bars.
      if (SkillUpgraded != null) {
        SkillUpgraded();
      }
    }
  }

  /// <summary>
  /// Adds the skill id, the weapon name (for weapon skills only), level, tokens and coins, then
  /// picks the event name by category. A skill in no matching category builds parameters but sends
  /// no event, though user attributes are still sent.
  /// </summary>
  private void SendEventSkillsUpgrade() {

    SWRVE.EventBuilder builder = new SWRVE.EventBuilder();
    builder.AddParam("type", skill.Id);
    if (skill.Category == GameData.Instance.getSkills().WeaponSkill) {
      builder.AddParam("weaponName", skill.GetName());
    }
    builder.AddParam("skillLevel", GameData.Instance.getSkillLevel(skill.Id));
    builder.AddParam("tokensSpent", displayedTokenCostForSWRVE);
    builder.AddParam("coinsSpent", ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices).getPriceAtLevel(GameData.Instance.getSkillLevel(skill.Id)));

    if (skill.Category == GameData.Instance.getSkills().PassiveSkill) {
      SWRVE.SendEvent("skills.upgrade", builder);
    } else if (skill.Category == GameData.Instance.getSkills().WeaponSkill) {
      SWRVE.SendEvent("weapons.upgrade", builder);
    } else if (skill.Category == GameData.Instance.getSkills().ActiveSkill) {
      SWRVE.SendEvent("gears.upgrade", builder);
    }

    SWRVE.SendUserAttributes();

    Debug.Log("SWRVE: Sent upgrade type:" + skill.Id + " ,upgrade name:" + skill.GetName());
  }

  /// <summary>
  /// Like the upgrade event but without level, token or coin parameters.
  /// </summary>
  private void SendEventSkillUnlock() {

    SWRVE.EventBuilder builder = new SWRVE.EventBuilder();
    builder.AddParam("type", skill.Id);
    if (skill.Category == GameData.Instance.getSkills().WeaponSkill) {
      builder.AddParam("weaponName", skill.GetName());
    }

    if (skill.Category == GameData.Instance.getSkills().PassiveSkill) {
      SWRVE.SendEvent("skills.unlock", builder);
    } else if (skill.Category == GameData.Instance.getSkills().WeaponSkill) {
      SWRVE.SendEvent("weapons.unlock", builder);
    } else if (skill.Category == GameData.Instance.getSkills().ActiveSkill) {
      SWRVE.SendEvent("gears.unlock", builder);
    }

    SWRVE.SendUserAttributes();

    Debug.Log("SWRVE: Sent upgrade type:" + skill.Id + " ,upgrade name:" + skill.GetName());
  }
}
