/*
 * Builds a new mesh named "Combined Mesh" from MeshInstance entries by copying each one's mesh,
 * matrix and submesh index into a CombineInstance.
 */
using UnityEngine;

/// <summary>
/// Wraps Mesh.CombineMeshes, passing on each MeshInstance's subMeshIndex.
/// </summary>
public class MeshCombineUtility {
	public struct MeshInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}
	public static Mesh Combine(MeshInstance[] _combines) {
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		
		CombineInstance[] combines = new CombineInstance[_combines.Length];
		for (int i=0;i<_combines.Length;i++) {
			combines[i].mesh = _combines[i].mesh;
			combines[i].transform = _combines[i].transform;
			combines[i].subMeshIndex = _combines[i].subMeshIndex;
		}
		
		// With default arguments, all entries merge into one submesh and each matrix is applied.
		mesh.CombineMeshes(combines);
		
		return mesh;
	}
}
