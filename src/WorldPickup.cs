using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldPickup : Photon.PunBehaviour
{
	protected bool isHidden;
	protected bool isSetUp;
	protected bool hasVisual;
	protected bool isVisible;
	public int crateId;
	protected Quaternion sceneOrientation;
	protected Vector3 NonZeroScenePosition() { throw new NotImplementedException(); }
	protected void DoRequestSetup() { throw new NotImplementedException(); }
	protected void DisableShadows() { throw new NotImplementedException(); }
	protected void MaximizeBoundsForAR() { throw new NotImplementedException(); }
	protected void Hide() { throw new NotImplementedException(); }
	protected void Show() { throw new NotImplementedException(); }
	protected void Uncrate() { throw new NotImplementedException(); }
	protected virtual void SetUpVisual() { }
	public virtual void RegisterWithPlayer(NetworkedPlayer player) { }
	public virtual void DeregisterWithPlayer(NetworkedPlayer player) { }
	public virtual void RecoverSetup() { }
	protected virtual void RequestSetup(PhotonPlayer recipient) { }
	public virtual void DoPickup(int pickerId) { }
	public virtual void Drop(Vector3 position, Quaternion orientation, bool isHidden = false) { }
}
