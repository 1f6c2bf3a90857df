/*
 * Runs the weapon menu: a row of selection buttons, a strip of 3D weapon models, upgrade cards for
 * the shown weapon's skills, and four stat bars. Awake caches model renderers and materials. Start
 * wires button and card listeners and shows the equipped weapon. selectWeapon slides the strip,
 * swaps the model's material by lock state, gives the cards the weapon's skills and clears card
 * selection. Selecting a card refreshes the stat bars and the token text. selectedWeaponIndex and
 * selectedSkillHandler are shared state read by most methods, and equipping writes the active
 * weapon to GameData and saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WeaponMenuUpdater : MonoBehaviour
{
  public GameObject Weapons3D;
  public Text       WeaponNameText;
  public Text       WeaponDescText;

  /// <summary>
  /// Position i is expected to line up with child i of Weapons3D and with
  /// weaponSelectionButtons[i].
  /// </summary>
  public WeaponIds[]     WeaponIds;
  /// <summary>
  /// updateStatBars writes indexes 0 to 3, so at least four bars are needed.
  /// </summary>
  public WeaponStatBar[] WeaponStatBars;

  public MenuNavigationBar menuNavigationBar;

  public GameObject skills3DImage;
  public Text tokenDescription;
  public Text tokenName;

  private WeaponSelectionButton[] weaponSelectionButtons;
  private UpgradeableSkillHandler[] upgradeableSkillHandlers;
  private UpgradeableSkillHandler selectedSkillHandler;

  private Renderer [] weaponsRenderers;
  private Material    inactiveMaterial;
  private Material    activeMaterial;

  /// <summary>
  /// Starts at -1 so the first selectWeapon call always runs.
  /// </summary>
  private int selectedWeaponIndex = -1;
  private ObjectInputRotator objectInputRotator;

  private event Action menuEventEnterWeapons;

  private void Awake() {
    weaponsRenderers = new Renderer[WeaponIds.Length];
    for (int i = 0; i < WeaponIds.Length; i++) {
      // Takes the first Renderer under each child, in WeaponIds order.
      weaponsRenderers[i] = Weapons3D.transform.GetChild (i).gameObject.GetComponentInChildren<Renderer> ();
    }

    // The loaded material is copied, so setting its color leaves the shared asset unchanged.
    inactiveMaterial = new Material (Resources.Load ("Models/Materials/m_hologram") as Material);
    inactiveMaterial.color = new Color (0.23f, 0.62f, 0.6f);
    activeMaterial = Resources.Load ("Materials/PlayerMaterialForUI") as Material;

    objectInputRotator = GetComponentInChildren<ObjectInputRotator> ();
  }

  void Start () {
    weaponSelectionButtons = GetComponentsInChildren<WeaponSelectionButton> ();
    for (int i = 0; i < weaponSelectionButtons.Length; i++) {
      WeaponSelectionButton selectionButton = weaponSelectionButtons[i];
      // The loop variable is copied into locals, selectionButton and weaponIndex. A C# for-loop
      // variable is shared by all closures, so capturing i would give every listener its final
      // value.
      weaponSelectionButtons [i].GetComponent<Button> ().onClick.AddListener (() => selectWeaponClicked (selectionButton));

      Button EquipButton = weaponSelectionButtons[i].EquipButton.GetComponent<Button>();
      int weaponIndex = i;
      EquipButton.onClick.AddListener(() => equipWeapon(weaponIndex));
    }

    upgradeableSkillHandlers = GetComponentsInChildren<UpgradeableSkillHandler> ();
    for (int i = 0; i < upgradeableSkillHandlers.Length; i++) {
      UpgradeableSkillHandler skillHandler = upgradeableSkillHandlers[i];
      skillHandler.GetComponent<Button> ().onClick.AddListener (() => selectWeaponSkill (skillHandler));
      // After any card's upgrade, the stat bars are refreshed with the currently selected card's
      // skill. The navigation bar update runs once per bar inside this loop.
      skillHandler.SkillUpgraded += () => {
        updateStatBars();
        for (int jj = 0; jj < WeaponStatBars.Length; jj++) {
          Skill skill = selectedSkillHandler != null ? selectedSkillHandler.skill : null;
          WeaponStatBars[jj].UpdateApperance(skill);
          menuNavigationBar.UpdateNotificationsStatus ();
        }
      };
    }

    updateApperance ();
    selectWeapon(getEquippedWeaponIndex());
  }

  /// <summary>
  /// With no card selected, both texts are cleared through Typewriter; otherwise they are set
  /// directly.
  /// </summary>
  private void updateTokenDescription () {
    if (selectedSkillHandler == null) {
      tokenDescription.GetComponent<Typewriter>().setText(string.Empty);
      tokenName.GetComponent<Typewriter>().setText(string.Empty);
      return;
    }

    string[] skillIdSplit = selectedSkillHandler.skill.Id.Split('_');
    // The token key comes from the last underscore segment of the skill id; for example, "X_Y_Z"
    // gives "TOKEN_Z" and "TOKEN_Z_DESC".
    string tokenId = "TOKEN_" + skillIdSplit[skillIdSplit.Length - 1];

    tokenDescription.text = Localizer.Instance.getLocalizedText(tokenId + "_DESC");
    tokenName.text        = Localizer.Instance.getLocalizedText(tokenId);
  }

  /// <summary>
  /// Clicking the selected card again deselects it and leaves no selection. Otherwise the previous
  /// card is deselected and the clicked one selected, but only if it belongs to
  /// upgradeableSkillHandlers.
  /// </summary>
  private void selectWeaponSkill(UpgradeableSkillHandler skillHandler) {
    if (selectedSkillHandler == skillHandler) {
      skillHandler.deselect ();
      selectedSkillHandler = null;
    } else {
      if (selectedSkillHandler != null) {
        selectedSkillHandler.deselect ();
      }
      for (int i = 0; i < upgradeableSkillHandlers.Length; i++) {
        if (upgradeableSkillHandlers[i] == skillHandler) {
          upgradeableSkillHandlers[i].select ();
          selectedSkillHandler = skillHandler;
          break;
        }
      }
    }
    for (int i = 0; i < WeaponStatBars.Length; i++) {
      Skill skill = selectedSkillHandler != null ? selectedSkillHandler.skill : null;
      WeaponStatBars[i].UpdateApperance(skill);
    }

    updateTokenDescription ();
  }

  /// <summary>
  /// The equipped weapon's button is not opened because it needs no equip button. Every other
  /// button is closed.
  /// </summary>
  private void selectWeaponClicked(WeaponSelectionButton selectionButton) {
    int equippedWeaponIndex = getEquippedWeaponIndex ();

    for (int i = 0; i < weaponSelectionButtons.Length; i++) {
      if (selectionButton == weaponSelectionButtons[i]) {
        if (equippedWeaponIndex != i) {
          weaponSelectionButtons[i].Open ();
        }
        selectWeapon(i);
      } else {
        weaponSelectionButtons [i].Close ();
      }
    }
  }

  /// <summary>
  /// Falls back to index 0 when the active weapon is not in WeaponIds.
  /// </summary>
  private int getEquippedWeaponIndex() {
    int equippedWeaponIndex = 0;
    for (int i = 0; i < WeaponIds.Length; i++) {
      if (WeaponIds[i] == GameData.Instance.getActiveWeapon().id) {
        equippedWeaponIndex = i;
        break;
      }
    }
    return equippedWeaponIndex;
  }

  private void selectWeapon(int weaponIndex) {

    // Does nothing if this weapon is already shown, so reselecting keeps the current card
    // selection.
    if (selectedWeaponIndex != weaponIndex) {

      float distanceBetweenWeapons = 60.0f;
      // Shifts the strip so the chosen model sits at the origin; for example, index 2 moves it to
      // x = -120.
      Weapons3D.transform.localPosition = new Vector3(-(weaponIndex * distanceBetweenWeapons), 0, 0);

      objectInputRotator.setTarget(Weapons3D.transform.GetChild (weaponIndex).gameObject);

      bool isLocked = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds[weaponIndex]).LevelRequirement > GameData.Instance.getPlayerLevel ();
      if (isLocked) {
        weaponsRenderers[weaponIndex].material = inactiveMaterial;
      } else {
        weaponsRenderers[weaponIndex].material = activeMaterial;
      }

      WeaponSpecs specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds[weaponIndex]);
      string weaponId = specs.id.ToString ();
      WeaponNameText.text = Localizer.Instance.getLocalizedText(weaponId);
      WeaponDescText.text = Localizer.Instance.getLocalizedText(weaponId + "_DESC");

      for (int i = 0; i < upgradeableSkillHandlers.Length; i++) {
        
        // Card i gets WeaponUpgradeSkills[i], so the weapon must list at least as many skills as
        // there are cards.
        upgradeableSkillHandlers[i].setSkill(specs.WeaponUpgradeSkills[i]);

        upgradeableSkillHandlers [i].deselect ();
      }

      selectedSkillHandler = null;
      // Must be set before updateStatBars, which reads it.
      selectedWeaponIndex = weaponIndex;
      updateStatBars ();
      for (int i = 0; i < weaponSelectionButtons.Length; i++) {
        weaponSelectionButtons [i].ActivateSelectionEffect (i == weaponIndex);
      }
      // Scale is reset before ScaleFrom so the pop always runs from half size up to full size,
      // even if a previous tween was interrupted.
      skills3DImage.transform.localScale = Vector3.one;
      iTween.Stop (skills3DImage);
      iTween.ScaleFrom(skills3DImage, iTween.Hash("scale", Vector3.one * 0.5f, "time", 0.25f, "easeType", iTween.EaseType.easeOutBack, "delay", 0.02f));
    }
  }

  private void updateStatBars () {
    PioneerSkills pioneerSkills = GameData.Instance.getSkills();
    WeaponSpecs weaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds[selectedWeaponIndex]);

    WeaponStatBars [0].SetWeaponStat (pioneerSkills.WeaponDamage, weaponSpecs);
    WeaponStatBars [1].SetWeaponStat (pioneerSkills.WeaponCriticalDamage, weaponSpecs);

    // The third bar shows radius for weapons with a positive radius and range for the rest.
    SkillUpgradeType skill = weaponSpecs.radius > 0.0f ? pioneerSkills.WeaponRadius : pioneerSkills.WeaponRange;
    WeaponStatBars [2].SetWeaponStat (skill, weaponSpecs);

    WeaponStatBars[3].SetWeaponStat(pioneerSkills.WeaponOverheat, weaponSpecs);
  }

  /// <summary>
  /// Also subscribed to PlayerLevelChanged, so lock labels follow level-ups while the menu is
  /// enabled.
  /// </summary>
  private void updateApperance () {
    for (int i = 0; i < WeaponIds.Length; i++) {
      weaponSelectionButtons [i].SetEquip (WeaponIds [i] == GameData.Instance.getActiveWeapon ().id);

      int levelRequierment = ListConfig<WeaponSpecs, WeaponIds>.getSpecs (WeaponIds [i]).LevelRequirement;
      bool isLocked = GameData.Instance.getPlayerLevel () < levelRequierment;


      weaponSelectionButtons[i].SetLocked(isLocked, levelRequierment);
    }
  }

  private void equipWeapon(int weaponIndex) {
    GameData.Instance.setActiveWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds[weaponIndex]).id);
    weaponSelectionButtons[weaponIndex].Close();

    updateApperance();
    // After setActiveWeapon, this resolves to the newly equipped weapon. The call does nothing if
    // that weapon is already shown.
    selectWeapon(getEquippedWeaponIndex());

    GameData.Instance.savePlayerData();
  }

  /// <summary>
  /// On the first enable, this runs before Start, so weaponSelectionButtons is still null and Start
  /// does the initial selection. Later enables reselect the equipped weapon here.
  /// </summary>
  private void OnEnable() {
    GameData.Instance.PlayerLevelChanged += updateApperance;
    menuEventEnterWeapons += SendEventEnterWeapons;
    if (menuEventEnterWeapons != null) {
      menuEventEnterWeapons();
    }
    if (weaponSelectionButtons != null ) {
      selectWeaponClicked (weaponSelectionButtons [getEquippedWeaponIndex ()]);
    }
    updateTokenDescription ();
  }
  
  private void OnDisable() {
    // GameData.Instance is checked before unsubscribing, since OnDisable can run when it is
    // already gone.
    if (GameData.Instance) {
      GameData.Instance.PlayerLevelChanged -= updateApperance;
    }
    menuEventEnterWeapons -= SendEventEnterWeapons;
  }

  private void SendEventEnterWeapons() {
    SWRVE.SendEvent("menu.enterWeapons", null);
    SWRVE.SendUserAttributes();
  }
}
