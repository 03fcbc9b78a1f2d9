// Stand-in for Photon PUN classic: one local client and no server. The client is the master once it is
// in a room (or offline); RPCs reach the local [PunRPC] methods at once, and those meant only for other
// players are kept in PhotonNetwork.sentToOthers, since no second client runs here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
	}
}

namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Hashtable { }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, MasterClient }

public enum CloudRegionCode { eu, us, asia, sa, none }

public class PhotonPlayer
{
	public bool IsLocal;
}

public static class PhotonNetwork
{
	public class SentRpc
	{
		public PhotonPlayer target;
		public PhotonTargets targets;
		public int viewID;
		public string method;
		public object[] args;
	}

	/// <summary>RPCs meant only for other players.</summary>
	public static readonly List<SentRpc> sentToOthers = new List<SentRpc>();
	internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	internal static int lastViewId;

	public static bool offlineMode { get; set; }
	public static bool connected { get; private set; }
	public static bool inRoom { get; private set; }
	public static bool isMasterClient => offlineMode || inRoom;
	public static PhotonPlayer player { get; } = new PhotonPlayer { IsLocal = true };
	public static CloudRegionCode CloudRegion { get; private set; } = CloudRegionCode.none;

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		CloudRegion = region;
		return connected = true;
	}

	// Every region answers alike from here, so the first one is the best.
	public static bool ConnectToBestCloudServer(string gameVersion) => ConnectToRegion(CloudRegionCode.eu, gameVersion);

	public static void Disconnect()
	{
		if (inRoom) LeaveRoom();
		connected = false;
		CloudRegion = CloudRegionCode.none;
	}

	/// <summary>No room is open anywhere, so this creates one and the local client is its master.</summary>
	public static bool JoinRandomRoom() => connected = inRoom = true;

	public static bool LeaveRoom()
	{
		return inRoom = false;
	}

	/// <summary>Stand-in entry: another player joins the room.</summary>
	public static PhotonPlayer AnnouncePlayer()
	{
		var p = new PhotonPlayer();
		foreach (var b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>()) b.OnPhotonPlayerConnected(p);
		return p;
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
		isMasterClient ? UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation) : null;

	internal static void Reset()
	{
		offlineMode = connected = inRoom = false;
		CloudRegion = CloudRegionCode.none;
		sentToOthers.Clear();
		views.Clear();
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	int id;

	public int viewID
	{
		get
		{
			if (id == 0)
			{
				id = ++PhotonNetwork.lastViewId;
				PhotonNetwork.views[id] = this;
			}
			return id;
		}
	}

	public bool isMine => PhotonNetwork.isMasterClient;

	/// <summary>Every view here is the local client's.</summary>
	public PhotonPlayer owner => PhotonNetwork.player;

	public static PhotonView Find(int viewID) => PhotonNetwork.views.TryGetValue(viewID, out var v) && v != null ? v : null;

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.All || PhotonNetwork.isMasterClient) Deliver(methodName, parameters);
		else PhotonNetwork.sentToOthers.Add(new PhotonNetwork.SentRpc { targets = target, viewID = viewID, method = methodName, args = parameters });
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer.IsLocal) Deliver(methodName, parameters);
		else PhotonNetwork.sentToOthers.Add(new PhotonNetwork.SentRpc { target = targetPlayer, viewID = viewID, method = methodName, args = parameters });
	}

	void Deliver(string methodName, object[] parameters)
	{
		foreach (var script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			for (var t = script.GetType(); t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(PunRPC)) && x.GetParameters().Length == parameters.Length);
				if (m == null) continue;
				var p = m.GetParameters();
				var args = parameters.Select((a, i) => p[i].ParameterType.IsEnum && a is int n ? Enum.ToObject(p[i].ParameterType, n) : a).ToArray();
				m.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
				break;
			}
	}
}
