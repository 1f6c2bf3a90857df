using UnityEngine;

// Class that defines a Yeti that is a special spider
public class YetiAI : AIHandler
{

    // Initialization
	protected override void Start () {
        base.Start();
    }
	
	// Update is called once per frame
	protected override void Update () {

        base.Update();
    }

    // Find nice enemies
    protected override void findTarget()
    {
        base.findTarget();
    }

    // On attacked by 
    protected override void attackedBy(GameObject attacker)
    {
        base.attackedBy(attacker);
    }

    // On kill (death)
    protected override void kill()
    {
        base.kill();
    }
};
