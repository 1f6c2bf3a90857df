/*
 * Shows one weapon tab: the lock overlay and level label, the equipped marker, the selection
 * effect, and an equip button toggled by Open and Close. Open shows the button only when the tab
 * is unlocked, so SetLocked must run first for the lock to take effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponSelectionButton : MonoBehaviour {
  public GameObject EquipButton;
  public GameObject EquippedCircle;
  public GameObject Lock;
  public Text       LockText;
  public Image      BackgroundImage;
  public Image      WeaponIcon;
  public GameObject SelectionEffect;

  bool isOpened;
  bool isLocked;

  /// <summary>
  /// Shared by every button; loaded once by the first Awake.
  /// </summary>
  static private Material activeMaterial;
  static private Material grayedOutMaterial;

  protected virtual void Awake() {
    if (activeMaterial == null) {
      grayedOutMaterial = Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material;
      activeMaterial = Resources.Load("Materials/UI/UIDefaultMaterial") as Material;
    }
  }

  protected virtual void Start () {
    isOpened = false;
  }

  /// <summary>
  /// A locked tab still counts as opened without showing the button, so Close hides it anyway.
  /// </summary>
  public void Open() {
    
    if (!isOpened) {
      if (!isLocked) {
        EquipButton.SetActive(true);
      }
      isOpened = true;
    }
  }

  public void Close() {
    if (isOpened) {
      EquipButton.SetActive(false);
      isOpened = false;
    }

  }

  public void ActivateSelectionEffect( bool isActive) {
    SelectionEffect.SetActive(isActive);
  }

  public void SetEquip(bool equipped) {
    EquippedCircle.SetActive(equipped);
  }

  /// <summary>
  /// The lock flag is stored for later Open calls. The level label is set even when the tab is
  /// unlocked.
  /// </summary>
  public void SetLocked(bool isLocked, int level) {
    this.isLocked = isLocked;

    Lock.SetActive(isLocked);
    LockText.text = Localizer.Instance.getLocalizedText("LEVEL_PREFIX") + " " + level;
    BackgroundImage.material = isLocked ? grayedOutMaterial : activeMaterial;
    WeaponIcon.material = isLocked ? grayedOutMaterial : activeMaterial;
    WeaponIcon.color = isLocked ? Color.gray : Color.white;
  }
}
