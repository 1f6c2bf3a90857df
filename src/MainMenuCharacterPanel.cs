/*
 * Enables the attached Animator on Start and plays the show or hide skill-selection animation
 * states on request.
 */
using UnityEngine;

public class MainMenuCharacterPanel : MonoBehaviour {

	private Animator animator;

	void Start() {
		this.animator = GetComponent<Animator>();
		animator.enabled = true;
	}

	public void showSkills() {
		animator.Play("show_skill_selection");
	}

	public void hideSkills() {
		animator.Play("hide_skill_selection");
	}

}
