/*
 * Boss attack that draws a beam from the boss to a spot on the ground. It then grows a circle
 * there over ExpandingDuration. At the end the circle explodes and damages friendly objects inside
 * EndRadius. Both lines come from LineRendererPrefab. LevelController runs the timing coroutine,
 * because this action is a ScriptableObject. StopAction cancels the coroutine and removes the
 * lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/LaserAttackAction")]
public class LaserAttackAction : BossAction
{
	public GameObject LineRendererPrefab;
	public Material LineRendererMaterial;
	public Color LineColor;
	public float ExpandingDuration;
	public float EndRadius;
	public float Damage;

	private GameObject laserGameObject;
	private GameObject circleGameObject;
	private LineRenderer laserLineRenderer;
	private LineRenderer circleLineRenderer;
	/// <summary>
	/// Centre of the circle, fixed when the action starts, so a moving target does not move the
	/// strike.
	/// </summary>
	private Vector3 radiusPosition;

	private Coroutine coroutine;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		// With no target, the boss aims at its own position.
		target = target == null ? parent : target;
		radiusPosition = target.transform.position;
		radiusPosition.y = 0.1f;

		laserGameObject = Instantiate(LineRendererPrefab);
		laserLineRenderer = laserGameObject.GetComponent<LineRenderer>();
		laserLineRenderer.startColor = LineColor;
		laserLineRenderer.endColor = LineColor;
		// The beam starts 2 units from the boss toward the circle centre.
		laserLineRenderer.SetPosition(0, parent.transform.position + (radiusPosition - parent.transform.position).normalized * 2f);
		laserLineRenderer.SetPosition(1, new Vector3(target.transform.position.x, 0.1f, target.transform.position.z));
		laserLineRenderer.numPositions = 2;

		circleGameObject = Instantiate(LineRendererPrefab);
		circleLineRenderer = circleGameObject.GetComponent<LineRenderer>();
		circleLineRenderer.startColor = LineColor;
		circleLineRenderer.endColor = LineColor;

		coroutine = LevelController.Instance.StartCoroutine(startLaserAttack(parent, target));
	}

	private IEnumerator startLaserAttack(GameObject parent, GameObject target)
	{
		float _startTimestamp = Time.time;
		circleLineRenderer.numPositions = 32;
		// Each frame the beam's start follows the boss and its width grows from 0 to 0.1. The
		// circle radius grows from 0 to EndRadius; halfway through with an EndRadius of 4, the
		// radius is 2.
		while(Time.time - _startTimestamp <= ExpandingDuration)
		{
			float progress = (Time.time - _startTimestamp) / ExpandingDuration;

			laserLineRenderer.SetPosition(0, parent.transform.position + (radiusPosition - parent.transform.position).normalized * 2f);
			float lineWidth = progress * 0.1f;
			laserLineRenderer.startWidth = laserLineRenderer.endWidth = lineWidth;


			circleLineRenderer.SetPositions(Utils.getCirclePoints(radiusPosition, Mathf.Lerp(0f, EndRadius, progress), 31));
			yield return null;
		}
		Destroy(circleGameObject);
		Destroy(laserGameObject);

		GameObject explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_SCALEABLE_EXPLOSION);
		explosion.transform.position = radiusPosition;
		// The explosion's scale is EndRadius × 1.5, so an EndRadius of 4 gives a scale of 6.
		explosion.transform.localScale = Vector3.one * EndRadius * 1.5f;

		List<ObjectInfo> objs = LevelInfo.Instance.getObjectsInArea(explosion.transform.position, EndRadius);
		for(int i = 0; i < objs.Count; i++)
		{
			if(objs[i].healthHandler)
			{
				// Only friendly objects take damage.
				if(objs[i].healthHandler.type == HealthType.TYPE_FRIENDLY)
				{
					objs[i].healthHandler.getHit(1000f * Vector3.one, Damage, DamageType.TYPE_DEFAULT, parent);
				}
			}
		}

		coroutine = null;
		// The boss is told the action ended only when the attack finishes; StopAction does not
		// raise the event.
		callActionEnded(); // boss fight stuff
		yield break;
	}

	public override void StopAction()
	{
		if(coroutine != null) // whenever the enemy dies we need to stop skill (but not inmediatelly as it can be interrupted in detonation stage - killing this monster would also kill the player)
		{
			LevelController.Instance.StopCoroutine(coroutine);
		}

		if(circleGameObject)
		{
			Destroy(circleGameObject);
		}

		if(laserGameObject)
		{
			Destroy(laserGameObject);
		}
	}
}
