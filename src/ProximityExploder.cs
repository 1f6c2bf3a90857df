/*
 * Mine variant of SelfExploder that arms one second after touching a control point, then explodes
 * when a target of detectionType comes within detectionRange, drawing a circle of that range while
 * active.
 */
using System.Collections;
using UnityEngine;

public class ProximityExploder : SelfExploder {
	public float detectionRange;
	public HealthType detectionType;
	public LineRenderer detectionLineRenderer;
	private float _detectionLineRadius;

	private bool onGround = false;

	private RaycastHit[] hits;

	protected override void Start() {
		base.Start();

		if(detectionLineRenderer) {
			detectionLineRenderer.enabled = false;
			// Sized for the circle drawn in Update, whose first point is set equal to the last to
			// close the loop.
			detectionLineRenderer.numPositions = 37;
		}
	}

	protected override void Update() {
		GameObject obj = null;

		if(onGround){
			obj = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, detectionType, detectionRange);
		}

		if(obj != null) {
			explode();
		}

		base.Update();

		if(_isActive && detectionLineRenderer) {
			if(_detectionLineRadius < detectionRange) {
				// Grows at twice detectionRange per second, so the circle reaches full size in
				// half a second.
				_detectionLineRadius += detectionRange * Time.deltaTime * 2;
				_detectionLineRadius = Mathf.Min(_detectionLineRadius, detectionRange);
			}

			detectionLineRenderer.enabled = true;
			float blink = (Time.time-_lifeStart)/lifeTime;
			
			Vector3[] p = Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector.HasValue ? _movementHandler.movementVector.Value : transform.position,
					_detectionLineRadius,	36);

		
			// When drawLifeWarning is set, the points wobble vertically, with amplitude and speed
			// that rise with the fraction of lifeTime elapsed.
			for(int i = 1; drawLifeWarning && i < p.Length; i++) {
				p[i].y += Mathf.Sin(Time.time*10*blink+i*3*blink) * 0.3f*blink;
			}

			p[0] = p[p.Length-1];
			detectionLineRenderer.SetPositions(p);
		}
			if(!onGround){

			// Until armed, casts 10 units straight down and disables its collider while any hit
			// below is on the Gun layer.
			hits = Physics.RaycastAll(this.transform.position, Vector3.down, 10f);
			
		if(hits !=null){
			this.GetComponent<Collider>().enabled = true;
			foreach (RaycastHit hit in hits)
			{
				
			if(hit.collider.gameObject.layer == (int)Layers.Gun)
				{
				 this.GetComponent<Collider>().enabled = false;
				}
			}
			}
			}
		}

	protected override void OnCollisionEnter(Collision collision) {

		if(collision.gameObject.layer == (int)Layers.Controlpoint){
	 	StartCoroutine(ArmProximity());

		}

		if(explodeOnCollision && onGround) {
			explode();
		}
		if(triggerOnCollision && !_isActive&& onGround) {
			_isActive = true;
			_lifeStart = Time.time;
		}
	}
	
 IEnumerator ArmProximity(){

	 // After one second, sets the armed flag that enables proximity checks and collision
	 // explosions, and moves the object to the Proximity layer.
	 yield return new WaitForSeconds(1f);
	 onGround = true;

	 gameObject.layer =(int)Layers.Proximity;
}

}
