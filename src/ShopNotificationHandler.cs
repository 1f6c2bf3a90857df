/*
 * Shows the shop notification, labelled with the localized free-chest text, only when a free chest
 * is available. This is checked at Start and on each UpdateNotificationStatus call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopNotificationHandler : MonoBehaviour 
{
	public Text NotificationNameText;
	public GameObject NotificationObject;

	public void Start()
	{
		UpdateNotificationStatus ();
	}

	public void UpdateNotificationStatus () 
	{
		bool state = false;

		if(GameData.Instance.IsFreeChestAvailable())
		{
			state = true;
			NotificationNameText.text = Localizer.text("FREE_CHEST");
		}
		NotificationObject.SetActive(state);
	}
}
