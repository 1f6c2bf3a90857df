/*
 * Casts HooksCount pooled hooks in a fan toward the target. Each hook's HookMovement is set up
 * with the spread and shrink distances and durations, then started from the boss. The first grab
 * by a given hook runs playerGrabbedEffect, which disables the attack button and skill slots and
 * pulls the target's rigidbody toward the end of that hook's line. When the line object becomes
 * inactive the controls are restored. endAction ends the action after SpreadDuration plus
 * ShrinkDuration, whether or not anything was grabbed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[CreateAssetMenu (fileName = "NewBossAction", menuName = "Config/BossActions/HookAction")]
public class HookAction : BossAction
{
	public GameObject Hook;

	[Header("Hook length and speed settings")]
	[Tooltip("This means how long should hook be at the end of spreading.")]
	[Range(10f, 50f)]
	public float SpreadDistance = 20f;
	[Tooltip("This means how fast hook should spread out to the given spread distance.")]
	[Range(.01f, 3f)]
	public float SpreadDuration = .5f;

	[Tooltip("This shouldn't be higher than the SpreadDistance. This means how far from the begining grabbing shrinking end.")]
	[Range(0, 50)]
	public float GrabDistance;
	[Tooltip("This means how fast hook should shrink to the end of shrinking position. This position is relative to Grab Distance.")]
	[Range(.1f, 3f)]
	public float ShrinkDuration = .5f;

	public int HooksCount;
	public float AngularSpread = 10f;

	void installAndStartHooks(GameObject parent, GameObject target)
	{
		Vector3 dirForwardTargetVector = target.transform.position - parent.transform.position;
		// Flattening keeps the fan horizontal; if the boss is its own target, the vector stays
		// zero after Normalize.
		dirForwardTargetVector.y = 0;
		dirForwardTargetVector.Normalize ();

		for (int i = 0; i < this.HooksCount; i++) {
			GameObject hook = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_HOOK);
			
			// HooksCount 3 with spread 10 gives -10, 0 and 10 degrees; a HooksCount of 0 casts
			// nothing.
			float targetAngle = i * this.AngularSpread - (this.HooksCount - 1) * this.AngularSpread * 0.5f;
			Vector3 rotatedDirection = Quaternion.AngleAxis (targetAngle, Vector3.up) * dirForwardTargetVector;

			HookMovement hookMovement = hook.GetComponentInChildren<HookMovement> ();
			hookMovement.SetSpreadingDistance (this.SpreadDistance);
			hookMovement.SetSpreadingDuration (this.SpreadDuration);
			hookMovement.SetShrinkingDuration (this.ShrinkDuration);
			hookMovement.SetGrabDistance (this.GrabDistance);
			hookMovement.StartSpreading (parent, rotatedDirection);
			// Clears handlers left on the pooled hook from any earlier use before subscribing.
			hookMovement.OnPlayerGrab = null;
			hookMovement.OnPlayerGrab += (LineRenderer renderer) => {
				LevelController.Instance.StartCoroutine (this.playerGrabbedEffect (renderer, target, parent));
				// The handler removes itself, so each hook can pull at most once.
				hookMovement.OnPlayerGrab = null;
			};
		}
	}
	
	public override void StartAction(GameObject parent, GameObject target = null)
	{
		target = target == null ? parent : target;
		this.installAndStartHooks (parent, target);

		LevelController.Instance.StartCoroutine (this.endAction ());
	}

	IEnumerator endAction ()
	{
		// Uses the configured durations only and does not wait for any pull to finish.
		yield return new WaitForSeconds(this.SpreadDuration + this.ShrinkDuration);

		callActionEnded();
	}
	
	IEnumerator playerGrabbedEffect (LineRenderer renderer, GameObject target, GameObject parent)
	{
		Rigidbody rigidbody = target.GetComponent<Rigidbody> ();

		Button attackButton = GameObject.Find("AttackButton").GetComponent<Button>();
		GameObject actionButtonsContainer = GameObject.Find("ActionButtons");

		List<SkillSlot> skillSlots = new List<SkillSlot>();
		// Only children that have a SkillSlot are collected.
		for (int i = 0; i < actionButtonsContainer.transform.childCount; i++) {
			SkillSlot skillSlot = actionButtonsContainer.transform.GetChild(i).GetComponent<SkillSlot>();
			if(skillSlot)
			{
				skillSlots.Add(skillSlot);
			}
		}

		for (int i = 0; i < skillSlots.Count; i++) {
			skillSlots[i].setButtonInteractable(false);
		}
		attackButton.interactable = false;

		// The pull lasts as long as the hook's line object stays active.
		while (renderer.transform.gameObject.activeSelf) {
			if (renderer.numPositions > 0) {
				// The last line point is stored in the renderer's local space and is converted to
				// world space here.
				Vector3 worldPos = renderer.transform.TransformPoint(renderer.GetPosition(renderer.numPositions -1));
				// The blend factor grows with distance: 4 units at 60 fps gives about 0.33. Lerp
				// clamps to 1, so at 12 units or more the body reaches the point in one frame.
				Vector3 position = Vector3.Lerp(rigidbody.position, worldPos,
					Time.deltaTime * Vector3.Distance(rigidbody.position, worldPos) * 5);
				// The target's height is kept, so the pull is horizontal only.
				position.y = rigidbody.position.y;
				rigidbody.MovePosition(position);
			}
			yield return null;
		}

		attackButton.interactable = true;

		for (int i = 0; i < skillSlots.Count; i++) {
			skillSlots[i].setButtonInteractable(true);
		}
	}
	
	public override void StopAction()
	{
	}
}
