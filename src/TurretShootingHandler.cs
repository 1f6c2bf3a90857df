/*
 * Adds nothing to ShootingHandler, so turrets shoot with its behaviour unchanged.
 */
using UnityEngine;

public class TurretShootingHandler : ShootingHandler {

}
