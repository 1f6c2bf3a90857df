using UnityEngine;
using UnityEngine.UI;

public class RuntimeRenderTexture : MonoBehaviour {

	public RenderTexture tempTexture;
	public Camera RenderCamera;
	public RawImage outPutImage;

	// Use this for initialization
	void Awake () {
		int width = Screen.width;
		int height = Screen.height;
	
		// Sized to the screen once; it is not remade when the resolution changes.
		tempTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
		RenderCamera.targetTexture = tempTexture;
		outPutImage.texture = tempTexture;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnDisable() {
    }
}
