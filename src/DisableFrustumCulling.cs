/*
 * Moves the camera 100 units up, looking straight down, for culling, then restores its real pose
 * before rendering, so culling and rendering use different poses.
 */
using UnityEngine;

public class DisableFrustumCulling : MonoBehaviour {
	private Camera cam;

	private bool started = false;

	private Vector3 preCullPosition;
	private Quaternion preCullOrientation;
	private Matrix4x4 cullingMatrix = Matrix4x4.identity;

	void Start() {
		cam = GetComponent<Camera>();
	}

	void OnPreCull () {
		preCullPosition = transform.position;
		preCullOrientation = transform.rotation;
		transform.position = Vector3.up * 100;
		transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward); //Look at nothing
	}

	/// <summary>
	/// Without this restore the camera would render from, and stay at, the temporary culling pose.
	/// </summary>
	void OnPreRender () {
		transform.position = preCullPosition;
		transform.rotation = preCullOrientation;
	}
}
