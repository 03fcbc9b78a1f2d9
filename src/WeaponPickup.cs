/*
 * Manages a networked weapon pickup, using a pooled pickup object that carries a weapon
 * descriptor. Only the master client creates pickups, through the static factories. Each factory
 * sends the descriptor as JSON through the SetUp RPC to every client. SetUp stores the descriptor,
 * registers the pickup with the arena and builds the visual when it can. When data is missing,
 * OnPhotonPlayerConnected, RecoverSetup and RequestSetup resend or generate a descriptor. Picking
 * up goes through DoPickup to the master's PickUp RPC. The master equips the player with the
 * master's own descriptor, then hides and uncrates the pickup.
 */
using UnityEngine;
using UnityEngine.AI;

public class WeaponPickup : WorldPickup
{

    /// <summary>
    /// Weapon instances built in SetUpVisual are parented here, and this transform is moved so the
    /// gun's bottom rests on the pickup origin.
    /// </summary>
    [SerializeField] private Transform gunParent;       // The transform to parent weapons from
    [SerializeField] private Transform visiblityTransform;

    /// <summary>
    /// Assigned only in SetUp, and only from a non-empty descriptor; its worldCounterpartId is then
    /// overwritten with this pickup's view ID.
    /// </summary>
    [HideInInspector] public Weapon.WeaponDescriptor gunDescriptor; // The descriptor for the gun instantiated from this package
    /// <summary>
    /// Kept so that later resends of SetUp to one player keep the default flag instead of passing
    /// false.
    /// </summary>
    private bool isDefaultGun = false;

    /// <summary>
    /// Returns null on every client except the master. The pickup sends the default descriptor with
    /// isDefaultGun true, so SetUp registers it as the arena's default gun, and it starts hidden.
    /// </summary>
    public static WeaponPickup CreateDefault() 
    {
        if (!PhotonNetwork.isMasterClient) 
        {
            return null;
        }

        WeaponPickup pickup = PickupPool.Instance.NewWeaponPickup();
        if (pickup != null) 
        {
            string json = JsonUtility.ToJson(Weapon.defaultDescriptor);
            pickup.photonView.RPC("SetUp", PhotonTargets.All, json, /*isDefaultGun*/true);
            pickup.isHidden = true;
        }
        return pickup;
    }

    /// <summary>
    /// Master only; the descriptor is serialized here and rebuilt from JSON by SetUp on every
    /// client, including this one.
    /// </summary>
    public static WeaponPickup CreateFromDescriptor(Weapon.WeaponDescriptor descriptor) 
    {
        if (!PhotonNetwork.isMasterClient) 
        {
            return null;
        }

        WeaponPickup pickup = PickupPool.Instance.NewWeaponPickup();
        if (pickup != null) 
        {
            string json = JsonUtility.ToJson(descriptor);
            pickup.photonView.RPC("SetUp", PhotonTargets.All, json, false);
            pickup.isHidden = false; 
        }
        return pickup;
    }

    /// <summary>
    /// If the factory returns an empty descriptor, the pooled pickup is still returned but no SetUp
    /// is sent, so it stays unset until a recovery path fills it in.
    /// </summary>
    public static WeaponPickup CreateRandom(Rarity ofRarity = Rarity.COUNT) 
    {
        if (!PhotonNetwork.isMasterClient) 
        {
            return null;
        }

        string jsonDescriptor = PrefabFactory.Instance.GetWeaponDescriptor(ofRarity);
        WeaponPickup pickup = PickupPool.Instance.NewWeaponPickup();
        if (pickup != null && !string.IsNullOrEmpty(jsonDescriptor)) 
        {
            pickup.photonView.RPC("SetUp", PhotonTargets.All, jsonDescriptor, false);
            pickup.isHidden = false;
        }
        return pickup;
    }

    /// <summary>
    /// Same flow as the single-argument overload, but the descriptor request also fixes the weapon
    /// type.
    /// </summary>
    public static WeaponPickup CreateRandom(Rarity ofRarity, Weapon.Type ofType) 
    {
        if (!PhotonNetwork.isMasterClient) 
        {
            return null;
        }

        string jsonDescriptor = PrefabFactory.Instance.GetWeaponDescriptor(ofRarity, ofType);
        WeaponPickup pickup = PickupPool.Instance.NewWeaponPickup();
        if (pickup != null && !string.IsNullOrEmpty(jsonDescriptor)) 
        {
            pickup.photonView.RPC("SetUp", PhotonTargets.All, jsonDescriptor, false);
            pickup.isHidden = false;
        }
        return pickup;
    }

    /// <summary>
    /// Pairs weight 0.15 with MELEE and 1 with each gun type, so melee is offered much less often.
    /// Any melee pick then forces RARE, which overrides both a passed rarity and the rolled one.
    /// </summary>
    public static WeaponPickup CreateRandomForArMode(Rarity ofRarity) 
    {
        if (!PhotonNetwork.isMasterClient) 
        {
            return null;
        }

        Weapon.Type weaponType = Util.WeightedChoice(new float[] {
            .15f,
            1f,
            1f,
            1f,
        }, new Weapon.Type[] {
            Weapon.Type.MELEE,
            Weapon.Type.LIGHT,
            Weapon.Type.MEDIUM,
            Weapon.Type.HEAVY
        });

        // Weapon spawns are unlikely to be very valuable.
        if (ofRarity == Rarity.COUNT) 
        {
            // Runs only when the caller left the rarity unspecified; EPIC-style higher tiers are
            // never part of this roll, only the three listed rarities with equal weights.
            ofRarity = Util.WeightedChoice(new float[] {
                1f,
                1f,
                1f
            }, new Rarity[] {
                Rarity.COMMON,
                Rarity.UNCOMMON,
                Rarity.RARE
            });
        }

        // Weapon Type matters more than rarity here, set rarity to rare if type is melee.
        if (weaponType == Weapon.Type.MELEE) 
        {
            ofRarity = Rarity.RARE;
        }

        return CreateRandom(ofRarity, weaponType);
    }

    /// <summary>
    /// Builds and generates a throwaway light weapon instance only to read its descriptor. The
    /// instance is recycled before returning, even when no pooled pickup was available.
    /// </summary>
    public static WeaponPickup CreateLight()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }

        string prefabId = PrefabFactory.Instance.RandomLightPrefabId();
        GameObject prefab = PrefabFactory.Instance.CreateWeaponPrefab(prefabId);
        Weapon instance = prefab.GetComponent<Weapon>();
        instance.Generate();

        WeaponPickup pickup = PickupPool.Instance.NewWeaponPickup();
        if (pickup != null)
        {
            string json = JsonUtility.ToJson(instance.descriptor);
            pickup.photonView.RPC("SetUp", PhotonTargets.All, json, false);
            pickup.isHidden = false;
        }
        instance.Recycle();
        return pickup;
    }

    // Used by master client to keep late joiner synced 
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Only the owner answers, so a joining player gets a single reply.
        if (photonView.isMine)
        {
            if (isSetUp)
            {
                // If the weapon pickup is already set up, simply tell the parent function
                // to sync it up.
                string json = JsonUtility.ToJson(gunDescriptor);
                // Sent only to the new player, because the others already hold this descriptor.
                photonView.RPC("SetUp", newPlayer, json, isDefaultGun);
            }
            else
            {
                // The pickup was never set up. When the server setting allows it, the owner
                // generates a descriptor with weights 4, 2 and 1 paired with COMMON, UNCOMMON and
                // RARE, and broadcasts it to everyone.
                if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
                {
                    // Pickup will set itself up if it has not been set up
                    string randomJsonDescriptor =
                        PrefabFactory.Instance.GetWeaponDescriptor(Util.WeightedChoice(new float[] {
                            4f,
                            2f,
                            1f
                        }, new Rarity[] {
                            Rarity.COMMON,
                            Rarity.UNCOMMON,
                            Rarity.RARE
                        }));

                    if (!string.IsNullOrEmpty(randomJsonDescriptor))
                    {
                        photonView.RPC("SetUp", PhotonTargets.All, randomJsonDescriptor, false);
                    }

                    // Stays MELEE when the generated JSON cannot be read into a descriptor, which
                    // then skips the ammo spawning below.
                    Weapon.Type randomWeaponType = Weapon.Type.MELEE; // Melee or null type means unarmed
                    Weapon.WeaponDescriptor randomWeaponDescriptor = JsonUtility.FromJson<Weapon.WeaponDescriptor>(randomJsonDescriptor);
                    if (randomWeaponDescriptor != null)
                    {
                        randomWeaponType = randomWeaponDescriptor.type;
                    }

                    if (!isHidden && ServerSideSettings.CurrentSettings().ammoRecovery && randomWeaponType != Weapon.Type.MELEE)
                    {
                        bool noAmmoPickupNearby = true;
                        // Looks within 1.5 units on the Pickups layer, trigger colliders included;
                        // any collider whose parents hold an AmmoPickup counts as ammo already
                        // nearby.
                        Collider[] overlaps = Physics.OverlapSphere(transform.position, 1.5f, 1 << LayerMask.NameToLayer("Pickups"), QueryTriggerInteraction.Collide);
                        for (int i = 0; i < overlaps.Length; i++)
                        {
                            if (overlaps[i].GetComponentInParent<AmmoPickup>() != null)
                            {
                                noAmmoPickupNearby = false;
                                break;
                            }
                        }
                        if (noAmmoPickupNearby)
                        {
                            // Weights 1, 4 and 1 are paired with spawning 0, 1 or 2 ammo pickups.
                            int numberToSpawn = Util.WeightedChoice(new float[] { 1f, 4f, 1f }, new int[] { 0, 1, 2 });
                            int numberTried = 0;
                            while (numberTried < numberToSpawn)
                            {
                                // Picks a random yaw and a distance of 0.7 to 1.5 units, so each
                                // attempt lands on a ring around the pickup.
                                Vector3 randomNearbySpawnLocation = transform.position + (Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward * Random.Range(0.7f, 1.5f));
                                AmmoPickup ammoPickup = AmmoPickup.Create(randomWeaponType, false);
                                NavMeshHit hit;
                                // NavMesh.Raycast returns true when the navmesh path to the point
                                // is blocked, so ammo is dropped only where it is reachable in a
                                // straight navmesh line, raised 0.25 units and given a random yaw.
                                if (!NavMesh.Raycast(transform.position, randomNearbySpawnLocation, out hit, ~0))
                                {
                                    ammoPickup.Drop(randomNearbySpawnLocation + (Vector3.up * 0.25f), Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)), false);
                                }
                                numberTried++;
                            }
                        }
                    }
                }
            }
        }
    }

    /*
     *  Performs fairly heavy instantiations and weapon generation.
     */
    protected override void SetUpVisual()
    {
        // hasVisual makes this run once per descriptor; SetUp clears it so that a new descriptor
        // rebuilds the visual.
        if (!hasVisual)
        {
            // Without a descriptor, or before SetUp, the pickup asks for its data instead of
            // drawing.
            if (Weapon.WeaponDescriptor.IsNullOrEmpty(gunDescriptor) || !isSetUp)
            {
                // We don't have enough data to properly show anything
                DoRequestSetup();
            }
            else
            {
                // Actually create the weapon visual
                Weapon gun = Weapon.CreateFromDescriptor(gunDescriptor);
                if (gun != null)
                {
                    // remove any existing weapons before we parent the next one, incase of multiple SetUp calls
                    foreach (Weapon oldGun in GetComponentsInChildren<Weapon>())
                    {
                        oldGun.Recycle();
                    }

                    // Position and scale - assuming that this is done in bounds manager, but just be
                    // sure so we have this save here. all weapon pickups will have identical
                    // gunParents, and thus identical scale/pos setups
                    Quaternion oldRotation = transform.rotation;
                    // Rotation is cleared while measuring, so the renderer bounds are taken in the
                    // unrotated frame; it is restored after the offset is applied.
                    transform.rotation = Quaternion.identity;
                    gunParent.localPosition = Vector3.zero;
                    gun.transform.SetParent(gunParent);
                    gun.transform.localScale = Vector3.one;
                    gun.transform.localRotation = Quaternion.identity;
                    gun.transform.localPosition = Vector3.zero;

                    gun.HideClothingParts();

                    // Calculate a bounds which encapsulates all gun parts
                    Bounds bounds = new Bounds();
                    // The first renderer seeds the bounds, because encapsulating into a default
                    // Bounds would also include the world origin.
                    bool firstTime = true;
                    foreach (MeshRenderer mesh in gunParent.GetComponentsInChildren<MeshRenderer>())
                    {
                        if (firstTime)
                        {
                            bounds = mesh.bounds;
                            firstTime = false;
                        }
                        else
                        {
                            bounds.Encapsulate(mesh.bounds);
                        }
                        // Each shared material is replaced by whatever PrefabFactory.ItemMaterial
                        // returns for it.
                        mesh.sharedMaterial = PrefabFactory.Instance.ItemMaterial(mesh.sharedMaterial);
                    }

                    // Moves the bottom-centre of the bounds onto the pickup position. For example,
                    // with the pickup at (0,0,0), bounds centre (0.1,0.5,0) and extents.y 0.3, the
                    // bottom-centre is (0.1,0.2,0), so gunParent shifts by (-0.1,-0.2,0).
                    Vector3 offset = transform.position - (bounds.center - (Vector3.up * bounds.extents.y));
                    gunParent.position += offset;
                    transform.rotation = oldRotation;
                    name = string.Format("{0} ({1})", gunDescriptor.type.ToString(), gunDescriptor.baseId);
                }

                MaximizeBoundsForAR();

                // Lasers off, Particles off, shadows off.  
                foreach (LaserPointer laser in GetComponentsInChildren<LaserPointer>())
                {
                    laser.Hide();
                }
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                {
                    ps.Stop();
                }

                DisableShadows();

                // isHidden, set by the factories or by PickUp, decides whether the finished visual
                // is shown.
                if (isHidden)
                {
                    Hide();
                }
                else
                {
                    Show();
                }

                // Set even when the weapon could not be created, so a failed build is not retried
                // until SetUp runs again.
                hasVisual = true;

                // Disable those visible only behaviours that don't do it automatically
                foreach (PickupVisibility pv in GetComponentsInChildren<PickupVisibility>(true))
                {
                    pv.gameObject.SetActive(false);
                }
            }
        }
    }

    /*
     * Runs on everyone, telling what 'object" this pickup is supposed to appear to others as, should the pickup be out
     */
    [PunRPC]
    public void SetUp(string descriptorJson, bool isDefaultGun)
    {
        // The flag is stored before the descriptor check, so it is updated even when the JSON is
        // empty.
        this.isDefaultGun = isDefaultGun;
        Weapon.WeaponDescriptor descriptor = JsonUtility.FromJson<Weapon.WeaponDescriptor>(descriptorJson);
        // An empty or unreadable descriptor leaves the previous descriptor and isSetUp unchanged,
        // but the pickup is still registered below.
        if (!Weapon.WeaponDescriptor.IsNullOrEmpty(descriptor))
        {
            gunDescriptor = descriptor;
            // Each client stamps the descriptor with this pickup's view ID, so the same descriptor
            // is tied back to this pickup everywhere.
            gunDescriptor.worldCounterpartId = photonView.viewID;
            isSetUp = true;
            hasVisual = false;
            // Re-enables visibility children that SetUpVisual turned off for a previous
            // descriptor.
            foreach (PickupVisibility pv in GetComponentsInChildren<PickupVisibility>(true))
            {
                pv.gameObject.SetActive(true);
            }
        }

        if (isDefaultGun)
        {
            Arena.Current().RegisterDefaultGunPickup(this);
        }
        else
        {
            Arena.Current().RegisterGunPickup(this);
        }

        DisableShadows();
        MaximizeBoundsForAR();

        // The visual is built right away only in AR mode or while the pickup is visible; otherwise
        // hasVisual stays false for a later SetUpVisual call.
        if (ArMatchManager.inArMode || isVisible)
        {
            SetUpVisual();
        }
    }

    /*
     * Runs on master client as final step in a succesful pickup transaction
     */
    [PunRPC]
    void PickUp(int pickerId, string descriptorJson)
    {
        // This should only happen on master
        if (!PhotonNetwork.isMasterClient) { return; }

        // We aren't able to do anything.  The player should have never collided
        // with this pickup because it should have been unCrated already.
        if (isHidden && crateId == -1)
        {
            // A hidden pickup that is not in a crate has already been taken, so a second request
            // does nothing.
            return;
        }

        // You want this pickup
        PhotonView pickerView = PhotonView.Find(pickerId);
        NetworkedPlayer player = null;
        // Requests from a view that is missing or is not a player are dropped silently.
        if (pickerView != null && NetworkedPlayer.TryGetFromPhotonView(pickerView, out player) && player != null)
        {
            // The descriptor sent by the picker is not trusted: the master gives one of its own
            if (Weapon.WeaponDescriptor.IsNullOrEmpty(gunDescriptor))
            {
                // Weights 2, 1.5 and 1 are paired with COMMON, UNCOMMON and RARE. The new
                // descriptor is broadcast so all clients agree on what was taken.
                Rarity rarity = Util.WeightedChoice(new float[] {
                    2f,
                    1.5f,
                    1f
                }, new Rarity[] {
                    Rarity.COMMON,
                    Rarity.UNCOMMON,
                    Rarity.RARE
                });

                // Give player here an actual gun to spawn
                descriptorJson = PrefabFactory.Instance.GetWeaponDescriptor(rarity);
                photonView.RPC("SetUp", PhotonTargets.All, descriptorJson, false);
            }
            else
            {
                // The descriptorJson argument from the picker is replaced here, so only the
                // master's copy is ever equipped.
                descriptorJson = JsonUtility.ToJson(gunDescriptor);
            }

            if (!string.IsNullOrEmpty(descriptorJson))
            {
                player.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, descriptorJson, false);
                // Hiding happens only after an equip was sent; an empty descriptor leaves the
                // pickup available.
                isHidden = true;

                // In the absense of drops pickup logic, call uncrate here
                Uncrate();
            }
        }
    }

    public Weapon.Type GetGunType()
    {
        // A null descriptor reports MELEE, which OnPhotonPlayerConnected also treats as unarmed.
        if (gunDescriptor != null)
        {
            return gunDescriptor.type;
        }
        return Weapon.Type.MELEE;
    }

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        // A pickup without a descriptor asks for setup instead of joining comparison, and only
        // when both server settings allow it. If either setting is off, the local player still
        // registers it.
        if (Weapon.WeaponDescriptor.IsNullOrEmpty(gunDescriptor) &&
            ServerSideSettings.CurrentSettings().allowRequestSetup &&
            ServerSideSettings.CurrentSettings().allowRequestOnComparison)
        {
            DoRequestSetup();
        }
        else if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.RegisterWeaponForComparison(this);
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        // Only the local player keeps a comparison list, so other players are ignored.
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterWeaponForComparison(this);
        }
    }

    /*
     *  Fallback used when data missing
     */
    public override void RecoverSetup()
    {
        // Runs only on the owner and only before any setup. Weights 4, 2 and 1 are paired with
        // COMMON, UNCOMMON and RARE.
        if (photonView.isMine && !isSetUp)
        {
            Rarity rarity = Util.WeightedChoice(new float[] {
                4f,
                2f,
                1f
            }, new Rarity[] {
                Rarity.COMMON,
                Rarity.UNCOMMON,
                Rarity.RARE
            });
            string jsonDescriptor = PrefabFactory.Instance.GetWeaponDescriptor(rarity);
            photonView.RPC("SetUp", PhotonTargets.All, jsonDescriptor, false);

            // Sent to middle of arena
            Vector3 dropPoint = NonZeroScenePosition();
            // Repositions the pickup with NonZeroScenePosition and sceneOrientation so the
            // recovered pickup is placed in the scene.
            Drop(dropPoint, sceneOrientation, false);
        }
    }

    /*
     * Try to make sure the client gets what's missing.  Primary failsafe is in the
     * SetUpVisual function that's called before initial instantiation
     */
    [PunRPC]
    protected override void RequestSetup(PhotonPlayer recipient)
    {
        // Every path below is gated on this server setting.
        if (!ServerSideSettings.CurrentSettings().allowRequestSetup) { return; }

        // If the pickup entirely lacks set up data
        if (!isSetUp)
        {
            // RecoverSetup acts only on the owner, so on other clients this request ends with no
            // reply.
            RecoverSetup();
            return;
        }

        string json;
        if (Weapon.WeaponDescriptor.IsNullOrEmpty(gunDescriptor))
        {
            Rarity rarity = Util.WeightedChoice(new float[] {
                2f,
                1.5f,
                1f
            }, new Rarity[] {
                Rarity.COMMON,
                Rarity.UNCOMMON,
                Rarity.RARE
            });

            // Give player here an actual gun to spawn
            json = PrefabFactory.Instance.GetWeaponDescriptor(rarity);
            // A missing descriptor is regenerated and broadcast to all, not only to the recipient,
            // so every client stays in agreement.
            photonView.RPC("SetUp", PhotonTargets.All, json, false);
        }
        else
        {
            // Otherwise, resend the json
            json = JsonUtility.ToJson(gunDescriptor);
            if (!string.IsNullOrEmpty(json))
            {
                // A descriptor that already exists is resent only to the requester, keeping its
                // default flag.
                photonView.RPC("SetUp", recipient, json, isDefaultGun);
            }
        }
    }

    public override void DoPickup(int pickerId)
    {
        // An empty string is sent when this client has no descriptor; PickUp on the master ignores
        // it either way.
        string json = string.Empty;
        if (!Weapon.WeaponDescriptor.IsNullOrEmpty(gunDescriptor))
        {
            json = JsonUtility.ToJson(gunDescriptor);
        }
        photonView.RPC("PickUp", PhotonTargets.MasterClient, pickerId, json);
    }
}
