/*
 * Boss AI that adds nothing to BossAI.
 */
using UnityEngine;

public class BossYetiAI : BossAI
{
}
