using UnityEngine;

// Common stuff of all Spiders
public class SpiderAI : AIHandler
{
	// Use this for initialization
	protected override void Start () {
        base.Start();
    }
	
	// Update is called once per frame
	protected override void Update () {

        base.Update();
    }

    // Find nice enemy (use AIHandler's version)
    protected override void findTarget()
    {
        base.findTarget();
    }

    // Callback when attacked
    protected override void attackedBy(GameObject attacker)
    {
        base.attackedBy(attacker);
    }
    
    // Process my death (use AIHandler's version)
    protected override void kill()
    {
        base.kill();
    }

};
