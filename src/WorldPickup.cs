using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Base of the networked pickups: the master sets them up by RPC; they are shown or hidden, may sit in a
/// crate (crateId), and build their visual once a camera sees them (PickupVisibility) or at once in AR.
/// </summary>
public class WorldPickup : Photon.PunBehaviour
{
	bool hidden;
	protected bool isSetUp;
	protected bool hasVisual;
	protected bool isVisible;
	public int crateId = -1;
	protected Quaternion sceneOrientation;
	Vector3 scenePosition;

	/// <summary>
	/// Whether the pickup is out of the world: setting it turns its renderers and colliders off or on.
	/// </summary>
	protected bool isHidden
	{
		get
		{
			return hidden;
		}
		set
		{
			hidden = value;
			SetShown(!value);
		}
	}

	void Awake()
	{
		scenePosition = transform.position;
		sceneOrientation = transform.rotation;
	}

	// Where it was placed or last dropped; the arena's middle when that is the origin (never placed).
	protected Vector3 NonZeroScenePosition()
	{
		return scenePosition != Vector3.zero ? scenePosition : Arena.Current().transform.position;
	}

	protected void DoRequestSetup()
	{
		photonView.RPC("RequestSetup", PhotonTargets.MasterClient, PhotonNetwork.player);
	}

	protected void DisableShadows()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.shadowCastingMode = ShadowCastingMode.Off;
			r.receiveShadows = false;
		}
	}

	// AR shrinks the arena onto a table, where frustum culling misjudges the pickups: there they are never culled.
	protected void MaximizeBoundsForAR()
	{
		if (!ArMatchManager.inArMode) return;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.bounds = new Bounds(r.bounds.center, Vector3.one * 100000f);
	}

	protected void Hide()
	{
		SetShown(false);
	}

	protected void Show()
	{
		SetShown(true);
	}

	void SetShown(bool on)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = on;
		foreach (Collider c in GetComponentsInChildren<Collider>()) c.enabled = on;
	}

	protected void Uncrate()
	{
		if (crateId == -1) return;
		PhotonView crate = PhotonView.Find(crateId);
		if (crate != null) crate.RPC("RemovePickup", PhotonTargets.All, photonView.viewID);
		crateId = -1;
	}

	// Called by PickupVisibility when a camera first sees the pickup.
	public void BecameVisible()
	{
		if (isVisible || isHidden) return;
		isVisible = true;
		SetUpVisual();
	}

	protected virtual void SetUpVisual()
	{
	}

	public virtual void RegisterWithPlayer(NetworkedPlayer player)
	{
	}

	public virtual void DeregisterWithPlayer(NetworkedPlayer player)
	{
	}

	public virtual void RecoverSetup()
	{
	}

	protected virtual void RequestSetup(PhotonPlayer recipient)
	{
	}

	public virtual void DoPickup(int pickerId)
	{
	}

	public virtual void Drop(Vector3 position, Quaternion orientation, bool isHidden = false)
	{
		transform.position = scenePosition = position;
		transform.rotation = sceneOrientation = orientation;
		this.isHidden = isHidden;
	}
}
