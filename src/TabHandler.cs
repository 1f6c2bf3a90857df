/*
 * Inspector data for one tab: the content object it shows and two sprites.
 */
using UnityEngine;

public class TabHandler : MonoBehaviour {
	public GameObject targetItem;
	public Sprite activeSprite;
	public Sprite inactiveSprite;
}
