/*
 * Keeps a clothing pickup in the world in sync between clients through Photon RPCs. The master
 * client, or the owner of the view, picks a random descriptor and broadcasts it through the SetUp
 * RPC, which stores it on every client and may build the 3D model. SetUpVisual then builds that
 * model from the descriptor and rests it on the pickup's position. A client asks for the item
 * through DoPickup, which sends the PickUp RPC to the master, and the master decides the
 * descriptor, equips the picker and hides the pickup. Late joiners, RequestSetup and RecoverSetup
 * resend or regenerate the descriptor when a client has none.
 */
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

#pragma warning disable CS0618, CS0649

public class ClothingPickup : WorldPickup
{
    /// <summary>
    /// Returns null on clients that are not the master. Rarity.COUNT and Clothing.Type.COUNT mean
    /// "no override", so the random pick is kept; any other value replaces it.
    /// </summary>
    public static ClothingPickup CreateRandom(Rarity ofRarity = Rarity.COUNT, Clothing.Type ofType = Clothing.Type.COUNT)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        // The weights 2, 1.5 and 1 give COMMON twice the weight of RARE. The same table is used
        // again in every fallback below.
        var rarity = Util.WeightedChoice<Rarity>(new float[] { 2f, 1.5f, 1f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
        if (ofRarity != Rarity.COUNT)
        {
            rarity = ofRarity;
        }

        var type = Clothing.RandomArmorType(true);
        if (ofType != Clothing.Type.COUNT)
        {
            type = ofType;
        }

        string desc = PrefabFactory.Instance.GetClothingDescriptor(PrefabFactory.Instance.RandomArmorPrefabId(rarity, type, true, true));
        // The pickup is returned even when the descriptor string came back empty. In that case
        // SetUp is never sent here, and the pickup relies on the recovery paths.
        ClothingPickup pickup = PickupPool.Instance.NewClothingPickup();
        if (pickup != null && !string.IsNullOrEmpty(desc))
        {
            // Sending to All includes the master itself, so the master's own descriptor is set
            // through the same RPC as everyone else's.
            pickup.photonView.RPC("SetUp", PhotonTargets.All, desc);
            pickup.isHidden = false; // Randomly spawned pickups are never hidden when created
        }
        return pickup;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Only the owner answers late joiners. A pickup that is already set up sends its current
        // descriptor only to the new player, since the other clients already have it.
        if (photonView.isMine)
        {
            if (isSetUp)
            {
                photonView.RPC("SetUp", newPlayer, JsonUtility.ToJson(descriptor));
            }
            // Request sub-optimal setup if configured on server to do so
            else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
            {
                // With no descriptor yet, one is generated from a temporary Clothing instance and
                // broadcast to all clients.
                var rarity = Util.WeightedChoice<Rarity>(new float[] { 2f, 1.5f, 1f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
                var type = Clothing.RandomArmorType(true);
                string pickupStr = PrefabFactory.Instance.RandomArmorPrefabId(rarity, type, true, false);
                Clothing tempClothing = PrefabFactory.Instance.CreateClothingPrefab(pickupStr).GetComponent<Clothing>();
                tempClothing.Generate();
                photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(tempClothing.comboDescriptor));
                // The temporary instance is recycled only after its comboDescriptor has been
                // serialized into the RPC.
                tempClothing.Recycle();
            }
        }
    }

    [SerializeField] private Transform clothingParent;
    [SerializeField] private Transform visiblityTransform;
    /// <summary>
    /// Filled by the SetUp RPC, which also overwrites worldCounterpartId with this pickup's view
    /// id.
    /// </summary>
    [SerializeField] public Clothing.ClothingComboDescriptor descriptor;

    protected override void SetUpVisual()
    {
        // The model is built once per setup. SetUp clears hasVisual, so a new descriptor makes
        // this rebuild the model.
        if (!hasVisual)
        {
            // Check for null Descriptor
            if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor) || !isSetUp)
            {
                // Without a usable descriptor no model is built. Setup is requested instead, and a
                // later SetUp call leads back here.
                DoRequestSetup();
                return;
            }

            // Destroy old visual (if resetting)
            for (int i = clothingParent.childCount - 1; i >= 0; i--)
            {
                // Children are removed from last to first because DestroyImmediate takes each one
                // out of the child list at once. Counting upward would shift the remaining indices
                // and skip children.
                Transform child = clothingParent.GetChild(i);
                if (child == clothingParent)
                {
                    continue;
                }

                DestroyImmediate(child.gameObject);
            }

            // The rotation is zeroed while measuring so the world-space renderer bounds describe
            // the unrotated model. It is restored once the offset is applied.
            var rot = transform.rotation;
            transform.rotation = Quaternion.identity;
            clothingParent.localPosition = Vector3.zero;
            GameObject clothingWorldModel = Clothing.CreateWorldModelFromDescriptor(descriptor);
            if (clothingWorldModel != null)
            {
                clothingWorldModel.transform.SetParent(clothingParent);
                clothingWorldModel.transform.localScale = Vector3.one;
                clothingWorldModel.transform.localRotation = Quaternion.identity;
                clothingWorldModel.transform.localPosition = Vector3.zero;
            }
            // The combined bounds start from the first renderer's bounds. Encapsulating into the
            // default Bounds would pull the world origin into the box.
            var bounds = new Bounds();
            bool first = true;
            var meshRenderers = clothingParent.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in meshRenderers)
            {
                if (first)
                {
                    bounds = renderer.bounds;
                    first = false;
                }
                else
                {
                    bounds.Encapsulate(renderer.bounds);
                }
                // Each shared material is replaced with whatever PrefabFactory.ItemMaterial
                // returns for it.
                renderer.sharedMaterial = PrefabFactory.Instance.ItemMaterial(renderer.sharedMaterial);
            }

            // Moves the model so the bottom centre of its bounds sits on the pickup's origin; the
            // parent's local position was zeroed beforehand. Example: pickup at (0,0,0) and bounds
            // centre (0,1,0) with extents.y 0.5 give a bottom point of (0,0.5,0), so the parent
            // moves by (0,-0.5,0).
            clothingParent.position += transform.position - (bounds.center - Vector3.up * bounds.extents.y);
            transform.rotation = rot;

            name = Clothing.ClothingTypeToString(descriptor.type);

            DisableShadows();
            MaximizeBoundsForAR();
            // The current hidden state is applied to the freshly built model as well.
            if (isHidden)
            {
                Hide();
            }
            else
            {
                Show();
            }
            hasVisual = true;

            // Disable 3D indicator once the visual is set up
            var indicator = GetComponentsInChildren<PickupVisibility>(true);
            foreach (PickupVisibility indicatorChild in indicator)
            {
                indicatorChild.gameObject.SetActive(false);
            }
        }
    }

    [PunRPC]
    public void SetUp(string descriptorJson)
    {
        // Invalid or empty JSON leaves the previous descriptor and flags untouched. The hiding,
        // arena registration and shadow steps below still run in that case.
        Clothing.ClothingComboDescriptor tempDescriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(descriptorJson);
        if (!Clothing.ClothingComboDescriptor.IsNullOrEmpty(tempDescriptor))
        {
            descriptor = tempDescriptor;
            descriptor.worldCounterpartId = photonView.viewID;
            isSetUp = true;
            // Clearing hasVisual makes SetUpVisual rebuild the model for the new descriptor.
            hasVisual = false;

            // Re-enable 3D indicator if set-up anew
            var indicator = GetComponentsInChildren<PickupVisibility>(true);
            foreach (PickupVisibility indicatorChild in indicator)
            {
                indicatorChild.gameObject.SetActive(true);
            }
        }

        if (isHidden)
        {
            Hide();
        }

        Arena.Current().RegisterClothingPickup(this);

        // Disable shadow here b/c this would crash in awake after pickup destruction
        DisableShadows();

        MaximizeBoundsForAR();

        // The model is built right away only in AR mode or while the pickup is visible; otherwise
        // SetUpVisual runs later.
        if (ArMatchManager.inArMode || isVisible)
        {
            SetUpVisual();
        }
    }

    [PunRPC]
    private void PickUp(int pickerId, string descriptorJson)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            // Only run on master client --> Sends consequential RPCs to all
            return;
        }

        // A hidden pickup that is not in a crate (crateId -1) counts as already taken, so repeated
        // requests are ignored.
        if (isHidden && crateId == -1)
        {
            return;
        }

        // Requests whose view id does not resolve to a NetworkedPlayer are dropped without any
        // reply.
        var view = PhotonView.Find(pickerId);
        NetworkedPlayer picker;
        // if we are the master client, we can handle the 'equip' logic without having to spam the network!
        if (view != null && NetworkedPlayer.TryGetFromPhotonView(view, out picker) && picker != null)
        {
            // Check for null Descriptor: the picker's is not trusted, so the master gives one of its own
            if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(this.descriptor))
            {
                var rarity = Util.WeightedChoice<Rarity>(new float[] { 2f, 1.5f, 1f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
                var type = Clothing.RandomArmorType(true);
                string pickupStr = PrefabFactory.Instance.RandomArmorPrefabId(rarity, type, true, true);

                descriptorJson = PrefabFactory.Instance.GetClothingDescriptor(pickupStr);
                photonView.RPC("SetUp", PhotonTargets.All, descriptorJson);
            }
            else
            {
                // The descriptorJson sent by the caller is always replaced, either by a fresh
                // random one or by the master's own descriptor.
                descriptorJson = JsonUtility.ToJson(descriptor);
            }
            if (!string.IsNullOrEmpty(descriptorJson))
            {
                // Equip is broadcast on the picker's view, then the pickup is hidden and uncrated.
                // If the string is empty, nothing is equipped and the pickup stays where it is.
                picker.photonView.RPC("EquipClothingWithDescriptor", PhotonTargets.All, descriptorJson);
                isHidden = true;
                Uncrate();
            }
        }
    }

    public Clothing.Type GetClothingType()
    {
        // Falls back to SHIRT when no descriptor has been assigned.
        if (descriptor != null)
        {
            return descriptor.type;
        }
        return Clothing.Type.SHIRT;
    }

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        // Request sub-optimal setup if configured on server to do so
        if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor) && ServerSideSettings.CurrentSettings().allowRequestSetup && ServerSideSettings.CurrentSettings().allowRequestOnComparison)
        {
            DoRequestSetup();
        }
        else
        {
            // Only the local player keeps a comparison list, so other players are skipped. A
            // pickup with an empty descriptor is still registered when the server settings forbid
            // requesting setup.
            if (player != null && player == NetworkedPlayer.myPlayer)
            {
                player.RegisterClothingForComparison(this);
            }
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        // Mirrors RegisterWithPlayer: only the local player's comparison list is touched.
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterClothingForComparison(this);
        }
    }


    public override void RecoverSetup()
    {
        // Acts only on the owner and only before setup, so on other clients, or once set up, the
        // call does nothing.
        if (photonView.isMine && !isSetUp)
        {
            var rarity = Util.WeightedChoice<Rarity>(new float[] { 2f, 1.5f, 1f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
            var type = Clothing.RandomArmorType(true);
            string pickupStr = PrefabFactory.Instance.RandomArmorPrefabId(rarity, type, true, true);
            string descriptorStr = PrefabFactory.Instance.GetClothingDescriptor(pickupStr);
            photonView.RPC("SetUp", PhotonTargets.All, descriptorStr);

            // After broadcasting the new descriptor, the pickup is dropped at NonZeroScenePosition
            // with its sceneOrientation.
            Drop(NonZeroScenePosition(), sceneOrientation, false);
        }
    }

    [PunRPC]
    protected override void RequestSetup(PhotonPlayer recipient)
    {
        // Ignored entirely unless allowRequestSetup is on.
        if (!ServerSideSettings.CurrentSettings().allowRequestSetup)
        {
            return;
        }

        // Force an actual setup
        if (!isSetUp)
        {
            // RecoverSetup acts only if this client owns the view, so on any other receiver this
            // branch does nothing.
            RecoverSetup();
            return;
        }

        string descriptorJson;
        if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor))
        {
            var rarity = Util.WeightedChoice<Rarity>(new float[] { 2f, 1.5f, 1f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
            var type = Clothing.RandomArmorType(true);
            string pickupStr = PrefabFactory.Instance.RandomArmorPrefabId(rarity, type, true, true);
            descriptorJson = PrefabFactory.Instance.GetClothingDescriptor(pickupStr);
            photonView.RPC("SetUp", PhotonTargets.All, descriptorJson);
            return;
        }
        
        descriptorJson = JsonUtility.ToJson(descriptor);
        if (!string.IsNullOrEmpty(descriptorJson))
        {
            // Usual case: the current descriptor goes only to the client that asked.
            photonView.RPC("SetUp", recipient, descriptorJson);
        }
    }

    public override void DoPickup(int pickerId)
    {
        // The master ignores this JSON and uses its own descriptor, so an empty string is sent
        // when there is none.
        string descriptorJson = string.Empty;
        if (!Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor))
        {
            descriptorJson = JsonUtility.ToJson(descriptor);
        }
        
        photonView.RPC("PickUp", PhotonTargets.MasterClient, pickerId, descriptorJson);
    }
}
