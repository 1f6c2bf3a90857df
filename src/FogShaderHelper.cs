/*
 * Sets fog colors, radius and shadow color as global shader values, then feeds them the player's
 * position each frame. Start may replace the specs with a random fog for the session planet.
 */
using UnityEngine;

public class FogShaderHelper : MonoBehaviour {

	public Transform player;
	public FogSpecs specs;

	// Use this for initialization
	void Start () {
		// get specs
		var tmp = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).getRandomFog();
		// A null result keeps the inspector-assigned specs.
		if (tmp != null) specs = tmp;

		setSpecs();
	}

	void Awake() {
		setSpecs();
	}
	
	private void setSpecs() {
		Shader.SetGlobalColor("_colorEdge", specs.fogEdge);
		Shader.SetGlobalColor("_colorCenter", specs.fogCenter);
		Shader.SetGlobalFloat("_FogRadius", specs.fogRadius);
		Shader.SetGlobalColor("_ShadowColor", specs.ShadowColor);
		
		Shader.SetGlobalVector("_playerpos", player.transform.position);
	}
	
	// Update is called once per frame
	void Update () {
		Shader.SetGlobalVector("_playerpos", player.transform.position);
	}
}
