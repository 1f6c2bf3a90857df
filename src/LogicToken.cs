/*
 * Camera behaviours that CameraLogic runs each frame, each one moving and aiming the object passed
 * in. The sector token eases the camera toward the zoomed object and fades the zoom button by
 * distance. The system token fixes the camera facing the origin and places the boss hologram in
 * front of it.
 */
using UnityEngine;


public abstract class LogicToken
{
    public abstract bool IsFinished { get; }

    public abstract void Update(GameObject obj);
}

public class SectorViewLogicToken : LogicToken
{
    private Vector3 targetPosition;
    readonly Vector3 cameraConstraintVector = new Vector3(0, 116.0f, -165.0f);

    public override bool IsFinished
    {
        get
        {
            return false;
        }
    }

    public override void Update(GameObject obj)
    {
        IZoomable SharedZoomObj = GalaxyManager.Instance.GetCurrentZoomedObject();
        if (SharedZoomObj != null)
        {
            // The target is the zoom center plus a fixed up-and-back offset, raised along the
            // camera's up by the vertical offset divided by the aspect ratio. For example, an
            // offset of 10 at 16:9 lifts it about 5.6.
            targetPosition = SharedZoomObj.ZoomCenter + cameraConstraintVector;
            float ratio = ((float)Screen.width / (float)Screen.height);
            targetPosition += obj.transform.up * GameData.Instance.GalaxyConfigPrefab.GalaxyVerticalOffset / ratio;
            // For the first 0.2 seconds after a view switch the camera snaps to the target; after
            // that it eases toward it.
            obj.transform.position = Vector3.Lerp(obj.transform.position, targetPosition, GalaxyManager.Instance.TimeFromViewSwitch < 0.2f ? 1f : Utils.UnscaledDeltaLerp * 0.1f);
            obj.transform.eulerAngles = new Vector3(35.1f, -0.2f, 0);
            obj.GetComponent<Camera>().fieldOfView = 35;
            // Alpha is 1 at the target and falls with distance, for example 0.5 at one unit and
            // 0.1 at nine.
            float alpha = 1 / (Vector3.Distance(obj.transform.position, targetPosition) + 1);
            GalaxyManager.Instance.GalaxyUiHandler.ZoomButton.GetComponent<ZoomButton>().SetAlpha(alpha);
        }
    }
}

public class SystemViewLogicToken : LogicToken
{
    private float lerpValue = 0.0f;

    private int lastPlanetIndex = -1;

    public override bool IsFinished
    {
        get
        {
            return GalaxyManager.Instance.GetCurrentViewType() != GalaxyManager.ViewType.SystemView;
        }
    }

    public override void Update(GameObject obj)
    {
        int curIndex = GalaxyManager.Instance.GetCurrentPlanetIndex();
        if (lastPlanetIndex != curIndex)
        {
            lastPlanetIndex = curIndex;
            lerpValue = 0.0f;
        }
        
        obj.transform.position = new Vector3(0f, 0, -10f);
        obj.transform.LookAt(Vector3.zero);
        obj.GetComponent<Camera>().fieldOfView = 35;

        if(BossHologram.Active != null)
        {
            GameObject HoloProj = BossHologram.Active.HologramSubObject;
            float dist = 3f;
            HoloProj.transform.position = obj.transform.position + (obj.transform.forward * 10 + obj.transform.right * dist * 1.3f + (-obj.transform.up) * dist) * 0.1f;
        }
    }
}
