using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component of a 3D view representing one sector: the parent of its generated systems.
/// ConnectionLines[i] links system i to system i + 1 and shows once system i is completed,
/// unless the connections are hidden.
/// </summary>
public class RuntimeSector : MonoBehaviour, IGalaxyObject, IZoomable
{
    [Tooltip("Systems of the sector (assigned automatically in runtime by generator)")]
    public List<RuntimeSectorSystem> Systems = new List<RuntimeSectorSystem>();

    [Tooltip("Links between consecutive systems (assigned automatically in runtime by generator)")]
    public DottedLink[] ConnectionLines = new DottedLink[0];

    private bool _connectionsHidden;

    public int SectorIndex { get; set; }
    public int SystemIndex { get { return -1; } }
    public int PlanetIndex { get { return -1; } }
    public IGalaxyObject ParentGalaxyObject { get { return null; } }

    /// <summary>
    /// Centre of the sector's systems.
    /// </summary>
    public Vector3 ZoomCenter
    {
        get
        {
            if (Systems.Count == 0)
            {
                return transform.position;
            }
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < Systems.Count; i++)
            {
                sum += Systems[i].transform.position;
            }
            return sum / Systems.Count;
        }
    }

    public float ZoomDistance
    {
        get { return 0; }
    }

    public void HideConnections(bool hide)
    {
        _connectionsHidden = hide;
        UpdateConnectionLines();
    }

    public void UpdateConnectionLines()
    {
        if (ConnectionLines == null)
        {
            return;
        }
        for (int i = 0; i < ConnectionLines.Length; i++)
        {
            if (ConnectionLines[i] == null)
            {
                continue;
            }
            bool completed = GalaxyManager.Instance != null && GalaxyManager.Instance.IsSystemCompleted(i, SectorIndex);
            ConnectionLines[i].gameObject.SetActive(!_connectionsHidden && completed);
        }
    }
}
