/*
 * Keeps one persistent registry of scene objects with their cached combat components, and answers
 * spatial and targeting queries over it. The first LevelInfo to Start becomes the instance and
 * survives scene loads; later copies destroy themselves. Objects join through register and leave
 * through remove, and every scene load empties the list, so objects must register again in each
 * scene. Queries scan the list linearly, skip inactive objects and widen range checks by each
 * object's cached collider radius.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// One registry entry; component fields are fetched once at registration and are null when the
/// object lacks that component.
/// </summary>
public struct ObjectInfo
{
	public GameObject			   obj;
	public HealthHandler		   healthHandler;
	public IObjectiveHandler 	   objectiveHandler;
	public AttackTarget 		   attackTarget;
	public AttackHandler 		   attackHandler;
	public StatusEffectHandler	   statusEffectHandler;
	public AIHandler 			   aiHandler;
	public float 				   colliderRadius;
}

public class LevelInfo : MonoBehaviour {

	/// <summary>
	/// Holds the GameObject, and Instance fetches the component on each access; it is null before
	/// any Start.
	/// </summary>
	private static GameObject instance = null;

	public static LevelInfo Instance
	{
		get { return instance ? instance.GetComponent<LevelInfo>() : null; }
	}

	List<ObjectInfo> _objs;
	int 			 _defaultMask;


	void Start()
	{
		if (instance == null)
		{
			instance = gameObject;
			_objs = new List<ObjectInfo>();
			// Mask of every layer except Ignore Raycast and InvisibleCollider, used for
			// line-of-sight rays.
			_defaultMask = (1 << LayerMask.NameToLayer("Ignore Raycast")) | (1 << LayerMask.NameToLayer("InvisibleCollider"));
			_defaultMask = ~_defaultMask;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void OnEnable()
	{

		//Tell our 'OnLevelFinishedLoading' function to start listening for a scene change as soon as this script is enabled.
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}
	
	void OnDisable()
	{

		//Tell our 'OnLevelFinishedLoading' function to stop listening for a scene change as soon as this script is disabled. Remember to always have an unsubscription for every delegate you subscribe to!
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	//This is called each time a scene is loaded.
	void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		// _objs is null before Start and on a duplicate, which never creates it.
		if (_objs != null)
		{
			_objs.Clear();
		}
	}

	/// <summary>
	/// Deactivates registered objects that still exist but keeps them in the list.
	/// </summary>
	public void cleanup()
	{
		for (int i = 0; i < _objs.Count; i++)
		{
			if (_objs[i].obj)
			{
				_objs[i].obj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// True if any hostile with an attack handler has a target and is within 12 units of the
	/// player.
	/// </summary>
	public bool isInCombat()
	{
		for (int i = 0; i < _objs.Count; i ++)
		{
			if (_objs[i].attackHandler && _objs[i].healthHandler)
			{
				if (_objs[i].healthHandler.type == HealthType.TYPE_HOSTILE)
				{
					if (_objs[i].attackHandler.getTarget() != null)
					{
						if (Vector3.Distance(_objs[i].obj.transform.position, LevelController.Instance.player.transform.position) < 12)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Counts active enemies with an enemy id: tanks and elites when largeEnemies is true, infantry
	/// otherwise; other types count in neither case.
	/// </summary>
	public int getEnemyCount(bool largeEnemies)
	{
		int count = 0;
		for (int i = 0; i < _objs.Count; i++)
		{
			if (_objs[i].obj.activeSelf && _objs[i].aiHandler)
			{
				if (_objs[i].aiHandler.enemyId != EnemyIds.ENEMY_NONE)
				{
					EnemyType type = ListConfig<EnemySpecs, EnemyIds>.getSpecs(_objs[i].aiHandler.enemyId).type;

					if (largeEnemies)
					{
						if (type == EnemyType.ENEMY_TYPE_TANK || type == EnemyType.ENEMY_TYPE_ELITE)
						{
							count++;
						}
					}
					else
					{
						if (type == EnemyType.ENEMY_TYPE_INFANTRY)
						{
							count++;
						}
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Adds each GameObject at most once; the radius is the x half-extent of the collider's world
	/// bounds, or 0 without a collider.
	/// </summary>
	public void register(GameObject obj)
	{
		int index = indexOfObject(obj);
		if (index == -1)
		{
			ObjectInfo o;
			o.obj = obj;
			o.healthHandler = obj.GetComponent<HealthHandler>();
			o.statusEffectHandler = obj.GetComponent<StatusEffectHandler>();
			o.objectiveHandler = obj.GetComponent<IObjectiveHandler>();
			o.attackTarget = obj.GetComponent<AttackTarget>();
			o.attackHandler = obj.GetComponent<AttackHandler>();
			o.aiHandler = obj.GetComponent<AIHandler>();
			o.colliderRadius = 0;
			Collider collider = obj.GetComponent<Collider>();
			if (collider)
			{
				o.colliderRadius = collider.bounds.extents.x;
			}
			_objs.Add(o);
		}
		else
		{
			// Re-registering refreshes the radius from the Collider; without one it is 0.
			Collider collider = _objs[index].obj.GetComponent<Collider>();
			// Only the radius is refreshed; the component references keep their values from the
			// first registration.
			ObjectInfo o = _objs[index];
			o.colliderRadius = collider ? collider.bounds.extents.x : 0;
			_objs[index] = o;
		}
	}

	public void remove(GameObject obj)
	{
		int index = indexOfObject(obj);
		if (index != -1)
		{
			_objs.RemoveAt(index);
		}
	}

	public int indexOfObject(GameObject obj)
	{
		for (int i = 0; i < _objs.Count; i ++)
		{
			if (_objs[i].obj == obj)
			{
				return i;
			}
		}
		return -1;
	}

	public List<ObjectInfo> getObjectsInArea(Vector3 position, float radius)
	{
		List<ObjectInfo> result = new List<ObjectInfo>();
		foreach (ObjectInfo o in _objs)
		{
			if (!o.obj.activeSelf)
			{
				continue;
			}
			// A strict check against radius plus the object's radius: radius 3 with colliderRadius
			// 1 accepts centers closer than 4 units (squared 16).
			if ((o.obj.transform.position - position).sqrMagnitude < (radius + o.colliderRadius) * (radius + o.colliderRadius))
			{
				result.Add(o);
			}
		}
		return result;
	}

	public List<ObjectInfo> GetObjectsInConeWithHealthHandler (Transform startTransform, float maxAngle, float maxDistance) 
	{
		List<ObjectInfo> result = new List<ObjectInfo>();
		for (int i = 0; i < _objs.Count; i ++)
		{
			if (!_objs[i].obj.activeSelf || !_objs[i].healthHandler)
			{
				continue;
			}

			// The angle is measured in the xz plane only; Vector2.Angle is unsigned, so maxAngle
			// applies on each side of forward, while the distance check below uses full 3D.
			Vector2 dir = new Vector2(_objs[i].obj.transform.position.x - startTransform.position.x, _objs[i].obj.transform.position.z - startTransform.position.z);
			float angle = Vector2.Angle(dir, new Vector2(startTransform.forward.x, startTransform.forward.z));
			if (angle <= maxAngle)
			{
				float distanceSqr = (_objs[i].obj.transform.position - startTransform.position).sqrMagnitude;
				if (distanceSqr <= (maxDistance + _objs[i].colliderRadius) * (maxDistance + _objs[i].colliderRadius))
				{
					result.Add(_objs[i]);
				}
			}
		}
		return result;
	}

	public GameObject findClosestPriorityAdjusted(Vector3 position, HealthType type)
	{
		return findClosestPriorityAdjusted(position, false, type, float.MaxValue);
	}

	/// <summary>
	/// Picks the live object of the given health type with the highest score, defaultPriority (0
	/// without an AttackTarget) minus distance to its collider surface; priority 10 at 4 units
	/// scores 6 and beats priority 0 at 2 units (-2). Equal scores go to the closer object,
	/// objectives not targeted by enemies are skipped, and the result is null when nothing
	/// qualifies.
	/// </summary>
	public GameObject findClosestPriorityAdjusted(Vector3 position, bool requireLoS, HealthType type, float maxRange)
	{
		GameObject result = null;
		float minDistance = float.MaxValue;
		float topPriority = float.MinValue;
		foreach (ObjectInfo o in _objs)
		{
			if (!o.obj.activeSelf)
			{
				continue;
			}
			if (o.objectiveHandler != null && !o.objectiveHandler.IsTargetedByEnemies())
			{
				continue;
			}
			if (o.healthHandler != null)
			{
				if (o.healthHandler.type == type)
				{
					if (!o.healthHandler.isDead())
					{
						float priority = (o.attackTarget == null) ? 0 : o.attackTarget.defaultPriority;
						float distance = Vector3.Distance(o.obj.transform.position, position) - o.colliderRadius;
						priority -= distance;

						if (priority >= topPriority)
						{
							if (distance < maxRange)
							{
								if (distance < minDistance || priority > topPriority)
								{
									// The ray aims at the collider center and must hit this object
									// first within maxRange on unmasked layers; hitting nothing
									// also rejects the candidate.
									if (requireLoS)
									{
										RaycastHit hit;
										Vector3 targetPoint = o.obj.transform.position;
										Collider c = o.obj.GetComponent<Collider>();
										if (c)
										{
											targetPoint = c.bounds.center;
										}
										Ray ray = new Ray(position, targetPoint-position);
										if (Physics.Raycast(ray, out hit, maxRange, _defaultMask))
										{
											if (hit.collider.gameObject != o.obj)
											{
												continue;
											}
										}
										else
										{
                                            continue;
										}
									}
									minDistance = distance;
									topPriority = priority;
									result = o.obj;

								}
							}
						}
					}
				}
			}
		}
		return result;
	}
}
