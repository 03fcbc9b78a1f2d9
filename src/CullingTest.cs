/*
 * Before each cull, swaps the camera's culling matrix for a huge orthographic box when the flag is
 * set, otherwise restores the default.
 */
using UnityEngine;

public class CullingTest : MonoBehaviour {

	[SerializeField] private bool screwUpCulling = false;

	void OnPreCull() {
		if (screwUpCulling) {
			GetComponent<Camera>().cullingMatrix = Matrix4x4.Ortho (-99999, 99999, -99999, 99999, 0.001f, 99999) * Matrix4x4.Translate (Vector3.forward * -99999/2);
		} else {
			GetComponent<Camera>().ResetCullingMatrix ();
		}

	}
}
