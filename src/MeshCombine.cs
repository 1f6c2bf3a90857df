// Merge Meshes at Runtime!

using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class MeshCombine : MonoBehaviour
{
    /// <summary>
    /// Children are merged into one mesh per shared material; the source renderers are disabled,
    /// not destroyed.
    /// </summary>
    private void Start()
    {
        // Each child transform is expressed relative to this object, because the combined meshes
        // are parented here with an identity local transform.
        Matrix4x4 worldToLocal = transform.worldToLocalMatrix;

        // Put all meshes into a dictionary: We merge those sharing the same material.
        Dictionary<Material, List<CombineInstance>> combinesByMaterial = new Dictionary<Material, List<CombineInstance>>();

        // Gather all renders
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            // Add Lists if dictionary is missing material item
            foreach (Material material in meshRenderer.sharedMaterials)
            {
                // Only non-null materials from any slot become keys; submeshes whose material
                // is null or missing are skipped below.
                if (material != null && !combinesByMaterial.ContainsKey(material))
                {
                    combinesByMaterial.Add(material, new List<CombineInstance>());
                }
            }
        }



        // Gather all mesh filters
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter filter in meshFilters)
        {
            if (filter.sharedMesh == null)
            {
                continue;
            }

            Renderer renderer = filter.GetComponent<Renderer>();
            if (renderer == null)
            {
                continue;
            }

            // Create combine instances from children
            // Each submesh is merged under the material of its own slot.
            Material[] materials = renderer.sharedMaterials;
            bool combined = false;
            for (int i = 0; i < filter.sharedMesh.subMeshCount; i++)
            {
                Material material = i < materials.Length ? materials[i] : null;
                if (material == null || !combinesByMaterial.ContainsKey(material))
                {
                    continue;
                }

                CombineInstance ci = new CombineInstance();
                ci.mesh = filter.sharedMesh;
                ci.subMeshIndex = i;
                ci.transform = worldToLocal * filter.transform.localToWorldMatrix;
                combinesByMaterial[material].Add(ci);
                combined = true;
            }

            if (combined)
            {
                renderer.enabled = false;
            }
        }

        // Add new "Combined Mesh" and add all meshes combined 
        // for a key to the mesh filter too!
        foreach (Material material in combinesByMaterial.Keys)
        {
            GameObject go = new GameObject("Combined mesh");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            var meshFilter = go.AddComponent<MeshFilter>();
            // Passing true for mergeSubMeshes and useMatrices gives one submesh with the
            // transforms applied.
            meshFilter.mesh.CombineMeshes(combinesByMaterial[material].ToArray(), true, true);

            var meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.material = material;
        }
    }
}
