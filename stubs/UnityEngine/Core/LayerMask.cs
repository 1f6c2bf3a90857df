// Stand-in for Unity's UnityEngine.LayerMask (not Unity): the project's layers (see the contract).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<int, string> s_layers = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }, { 8, "Player" },
            { 9, "Enemy" }, { 10, "TerrainPlane" }, { 11, "InvisibleCollider" }, { 12, "PathfinderIgnore" }, { 13, "Gun" },
            { 14, "Controlpoint" }, { 15, "Proximity" }
        };

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> layer in s_layers) if (layer.Value == layerName) return layer.Key;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return s_layers.TryGetValue(layer, out string name) ? name : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
