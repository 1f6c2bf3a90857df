/*
 * Player bullet with a ricochet limit; its reset does nothing.
 */
using UnityEngine;

public class PlayerBulletHandler : BulletHandler, IResetable 
{
	public int maxRicochetCount;

	public void reset()
	{
	}
}
