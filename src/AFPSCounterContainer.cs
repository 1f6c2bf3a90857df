/*
 * Adds the AFPSCounter overlay hidden, parents it under this object, and registers a "stats"
 * console command that switches it on or off.
 */
using UnityEngine;
using CodeStage.AdvancedFPSCounter;

public class AFPSCounterContainer : MonoBehaviour 
{
	// Use this for initialization
	public virtual void Start () {
		AFPSCounter.AddToScene(true);
		AFPSCounter.Instance.OperationMode = OperationMode.Disabled;
		ConsoleCommandManager.RegisterConsoleCommand("stats", toggleAFPSCounterVisibility, "Show/Hide FPS and memory stats");

		// The counter is looked up by name after AddToScene with no null check, so the name must
		// match.
		var counter = GameObject.Find("AFPSCounter");
		counter.transform.parent = transform;
	}

	public void toggleAFPSCounterVisibility()
	{
		// Turning on sets Normal mode and also enables device info, FPS rendering and
		// auto-scaling; turning off only changes the mode.
		if (AFPSCounter.Instance.OperationMode == OperationMode.Disabled)
		{
			AFPSCounter.Instance.OperationMode = OperationMode.Normal;
			AFPSCounter.Instance.deviceInfoCounter.Enabled = true;
			AFPSCounter.Instance.fpsCounter.Render = true;
			AFPSCounter.Instance.AutoScale = true;
		}
		else
		{
			AFPSCounter.Instance.OperationMode = OperationMode.Disabled;
		}
	}
}
