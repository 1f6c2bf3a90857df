/*
 * Boss action that moves the boss to a free spot near the target after a delay. It searches rings
 * of 8 directions around the target for a downward box cast that hits only "Floor"-tagged
 * colliders. If no spot is found, the action ends at once. Otherwise an effect plays at the boss
 * and a collider effect at the destination. After TeleportDelay the collider is disabled, and the
 * boss moves and faces where the target stood at the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/TeleportAction")]
public class TeleportAction : BossAction
{
	public GameObject TeleportEffect;
	public GameObject ColliderTeleportEffect;
	public int MinDistanceFromPlayer;
	public int MaxDistanceFromPlayer;
	public float TeleportDelay;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		Vector3 boxCastSize = parent.GetComponent<BoxCollider>().size / 2f;
		// Half the box collider's size, scaled by the boss's local scale times 1.2, so the cast is
		// a little larger than the boss.
		boxCastSize.Scale(parent.transform.localScale * 1.2f);

		target = targetOrPlayer(target);
		Vector3 teleportPosition = getTeleportPosition(target.transform, boxCastSize, parent.gameObject);
		
		GameObject effectInstance = null;
		// Vector3.zero is the value getTeleportPosition returns when it finds no spot.
		if(teleportPosition != Vector3.zero)
		{
			GameObject instance = Instantiate(TeleportEffect);
			effectInstance = Instantiate(ColliderTeleportEffect);
			effectInstance.transform.localScale = parent.transform.localScale;
			// The destination box is widened 1.4 times on x and on z, with the y and z extents
			// swapped.
			effectInstance.GetComponent<BoxCollider>().size = new Vector3(boxCastSize.x * 1.4f, boxCastSize.z, boxCastSize.y * 1.4f);

			ParticleSystem.MainModule main = instance.GetComponent<ParticleSystem>().main;
			ParticleSystem.MainModule main2 = effectInstance.GetComponent<ParticleSystem>().main;

			// Both particle sizes are twice the length of the boss collider's bounds extents.
			main.startSize = parent.GetComponent<Collider>().bounds.extents.magnitude * 2f;
			main2.startSizeMultiplier = (parent.GetComponent<Collider>().bounds.extents.magnitude * 2f);

			instance.transform.position = parent.transform.position;
			effectInstance.transform.position = teleportPosition;
		}
		else
		{
			callActionEnded(); // boss fight stuff
			return;
		}

		LevelController.Instance.StartCoroutine(delayedTeleport(parent.transform, teleportPosition, target.transform.position, effectInstance.GetComponent<Collider>(), TeleportDelay));
	}

	private IEnumerator delayedTeleport(Transform parent, Vector3 teleportPosition, Vector3 target, Collider effectCollider, float delay)
	{
		yield return new WaitForSeconds(delay);

		effectCollider.enabled = false;
		parent.position = teleportPosition;
		// The boss faces the target's position as read when the action started, not where the
		// target is now.
		parent.LookAt(target);
		callActionEnded(); // boss fight stuff
	}

	private Vector3 getTeleportPosition(Transform origin, Vector3 boxCastSize, GameObject parent)
	{

		int terrainPlaneLayer = LayerMask.NameToLayer("TerrainPlane");

		// Distances run from Min to Max in 1-unit steps. At each distance, 8 directions are tried
		// every 45° from the target's forward, and the first free one wins.
		for(int j = MinDistanceFromPlayer; j <= MaxDistanceFromPlayer; j++)
		{
			for(float i = 0; i < 360; i += 45f) // i = angle offset
			{
				Vector3 perpendicularVector = Quaternion.AngleAxis(i, Vector3.up) * origin.forward;
				Vector3 boxCastOrigin = origin.position + perpendicularVector * j;

				RaycastHit[] rayHits = Physics.BoxCastAll(boxCastOrigin, boxCastSize, Vector3.down);

				bool wallsDetected = false;
				for(int k = rayHits.Length - 1; k >= 0; k--)
				{
					// Any hit on a collider not tagged "Floor" rejects the spot.
					if(rayHits[k].collider.gameObject.tag != "Floor")
					{
						wallsDetected = true;
						break;
					}
				}

				if(wallsDetected)
				{
					continue;
				}

				// A spot with no hits at all is also rejected, since there is no floor under it.
				if(rayHits.Length > 0)
				{
					return boxCastOrigin;
				}
			}
		}

		return Vector3.zero;
	}

	public override void StopAction()
	{
	}
}
