using UnityEngine;

// Spiders that shoot
[RequireComponent(typeof(ShootingHandler))]
public class SpiderShooterAI : SpiderAI
{
    // Initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update() {
        base.Update();
    }
};
