using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasRenderer))]
 
public class LastChance : MonoBehaviour
{
	/// <summary>
	/// Copies the MeshFilter mesh and the MeshRenderer materials into the CanvasRenderer every
	/// frame, so the mesh draws as UI. Needs a MeshFilter and a MeshRenderer on the object.
	/// </summary>
	void LateUpdate()
	{
		//Get the Canvas Renders Components
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();


		Mesh mesh = meshFilter.sharedMesh;

		//This is do all the magic
		canvasRenderer.SetMesh(mesh);

		Material[] materials = meshRenderer.sharedMaterials;
        // The material slot count is set first; SetMaterial with an index beyond the count would
        // not take effect.
        if (canvasRenderer.materialCount != materials.Length)
        {
            canvasRenderer.materialCount = materials.Length;
        }
        for (int i = 0; i < materials.Length; i++)
        {
            canvasRenderer.SetMaterial(materials[i], i);
        }

	}
	void OnDisable()
	{
		//Cleanup in case this script is reused and disabled for some reason.
		//If clearing the mesh isnt done the mesh will render UI on top of the GUI or even in the middle of the scene (If the Canvas is set to World space).
		CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();
		canvasRenderer.SetMesh(null);
	}

}
