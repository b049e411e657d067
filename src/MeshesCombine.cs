/*
 * Merges the single-material child meshes of this object into one mesh per material name under a
 * new "Combine" child, and destroys the source objects. Meshes are grouped by material name, so
 * different materials that share a name end up under the first one seen.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshesCombine : MonoBehaviour
{
	public void OnCombine()
	{
		// 获取分割出来的所有MeshFilter
		MeshFilter[] filters = gameObject.GetComponentsInChildren<MeshFilter>();
		// 用来保存所有材质
		Dictionary<string, Material> combinedMat = new Dictionary<string, Material>();
		// 用来保存所有Mesh
		Dictionary<string, List<CombineInstance>>  combinedList = new Dictionary<string, List<CombineInstance>>();
		for (int i = 0; i < filters.Length; ++i)
		{
			MeshRenderer render = filters[i].GetComponent<MeshRenderer>();
			
			// Objects without a MeshRenderer, or on the Water layer, are left as they are.
			if (render == null || filters[i].gameObject.layer == LayerMask.NameToLayer("Water"))
			{
				continue;
			}

			if (render.sharedMaterials.Length > 1)
			{
				continue;
			}


			CombineInstance item = new CombineInstance();
			
			// 如果一个物体有多个材质，给item的Mesh会会报错。
			item.mesh = filters[i].sharedMesh;

            // Each instance carries its world matrix, which CombineMeshes applies because
            // useMatrices is true.
            item.transform = filters[i].transform.localToWorldMatrix;
			Material material = render.sharedMaterial;
			
			if (!combinedMat.ContainsKey(material.name))
			{
				combinedMat.Add(material.name, material);
			}

			// 如果combinedList已经添加了该Mesh，直接添加到对应的集合里，否则创建一个集合，并添加到动态数组里

			if (combinedList.ContainsKey(material.name))
			{
				combinedList[material.name].Add(item);
			}
			else
			{
				var tempList = new List<CombineInstance>();
				
				tempList.Add(item);
				
				combinedList.Add(material.name, tempList);
			}

			// 销毁原始组件
			Destroy(filters[i].gameObject);
		}
		
		
		GameObject combine = new GameObject("Combine");
		combine.transform.SetParent(transform);
		
		foreach (KeyValuePair<string,Material> mat in combinedMat)
		{
			GameObject obj = new GameObject(mat.Key);
			obj.transform.SetParent(combine.transform);
			
			MeshFilter objFilter = obj.AddComponent<MeshFilter>();
			objFilter.mesh = new Mesh();
			// With mergeSubMeshes true the result has one submesh, which matches the single
			// sharedMaterial set below.
			objFilter.mesh.CombineMeshes(combinedList[mat.Key].ToArray(), true, true);


			MeshRenderer objRenderer = obj.AddComponent<MeshRenderer>();

            // This only logs an error; the mesh is still kept and rendered.
            if (objFilter.mesh.vertexCount > 60000)
			{
				Debug.LogError("頂點數超過");
            }

            objRenderer.sharedMaterial = mat.Value;
			objRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			objRenderer.receiveShadows = true;
		}
	}
}
