// Stand-in for Unity's UnityEngine.LayerMask (not Unity): the project's layers (see the contract).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Names resolve from a fixed table, not from Unity's project layer settings; an unknown name
    /// gives -1.
    /// </summary>
    public struct LayerMask
    {
        static readonly Dictionary<int, string> s_layers = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }, { 8, "Player" },
            { 9, "Enemy" }, { 10, "TerrainPlane" }, { 11, "InvisibleCollider" }, { 12, "PathfinderIgnore" }, { 13, "Gun" },
            { 14, "Controlpoint" }, { 15, "Proximity" }
        };

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> layer in s_layers) if (layer.Value == layerName) return layer.Key;
            return -1;
        }
    }
}
