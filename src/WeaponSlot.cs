/*
 * Drives one inventory HUD slot. It shows the equipped weapon's thumbnail and rarity colour, and a
 * comparison panel for a nearby pickup with up, down or equal arrows for damage and rate of fire.
 * It also shows ammo text and a fill bar, and briefly flashes images for ammo and dry-fire events.
 * Populate stores the equipped descriptor that SetComparison later compares against.
 * SelectComparedWeapon starts a pickup only for the pickup currently shown. A temporary weapon
 * instance is built only to read its thumbnail and is returned to the pool straight away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSlot : MonoBehaviour
{
    // Variables assigned in editor
    [SerializeField] private Image selectedThumbnail;
    [SerializeField] private Image comparisonThumbnail;
    /// <summary>
    /// Used as the pivot for placing the 3D weapon inside the slot.
    /// </summary>
    [SerializeField] private RectTransform centerTransform;         // The center of the 3D refresentation (used for calculating destination)
    [SerializeField] private RectTransform weaponParentTransform;   // The gun object parent that will be ANIMATED
    [SerializeField] private RectTransform scalerTransform;         // The gun object parent that will be SCALED
    [SerializeField] private RectTransform leftLimit;               // The left limit of the thumbnail image (size of 2d image)
    [SerializeField] private RectTransform rightLimit;              // The right limit of the thumbnail image
    [SerializeField] private RectTransform bottomLimit;             // The bottom limit of the thumbnail image
    [SerializeField] private RectTransform topLimit;                // The top limit of the thumbnail image
    /// <summary>
    /// Indexed by the rarity enum's integer value; rarities beyond the array's length leave the
    /// previous colour in place.
    /// </summary>
    [SerializeField] private Color[] rarityColors;                  // Array of colors mapping to the rarity value
    [SerializeField] private Color[] rarityColors_outline;          // Array of colors mapping to the rarity value
    [SerializeField] private Image backgroundImage;                 // Background image instance which will  change able the rarity

    [SerializeField] private RectTransform comparisonCenterTransform;
    [SerializeField] private RectTransform comparisonGunParentTransform;
    [SerializeField] private RectTransform comparisonScalerTransform;
    [SerializeField] private RectTransform comparisonLeftLimit;
    [SerializeField] private RectTransform comparisonRightLimit;
    [SerializeField] private RectTransform comparisonBottomLimit;
    [SerializeField] private RectTransform comparisonTopLimit;
    [SerializeField] private Image comparisonBackgroundImage;

    /// <summary>
    /// SetStatVisual needs exactly three images per stat and does nothing with any other count.
    /// </summary>
    [SerializeField] private Image[] damageStatImages;              // Element 0 == Up image, 1 == Down image, 2 == No change
    [SerializeField] private Image[] rateOfFireStatImages;
    [SerializeField] private Image[] accuracyStatImages;
    [SerializeField] private Image[] capacityStatImages;
    /// <summary>
    /// Set to full alpha when a new weapon is equipped, then faded back to zero in Update.
    /// </summary>
    [SerializeField] private CanvasGroup flash;

    [SerializeField] private Text ammoText;
    [SerializeField] private Text ammoText_plus;
    [SerializeField] private Image currentAmmo;
    [SerializeField] private LayoutElement comparisonAmmoBar;
    [SerializeField] private Text comparisonAmmoText;

    [SerializeField] private GameObject ammoStripMaskObj;

    [SerializeField] private Image moreAmmo;
    [SerializeField] private Image fullAmmo;
    [SerializeField] private Image dryFire;
    [SerializeField] private Image noGunNoAmmo;

    [SerializeField] private Animator radialAnimator;       // Radial is the large animator, not the thumbnail area animator

    public float ammoMax = 350f;    // Count is considered "full" here, but since bonus ammo may overcount, use a slightly larger number for lerp
    public float ammoMin = 150f;    // Count is considered "empty" here, but we don't want the bar to get down to theoretically zero
    public float ammoMinWidth = 80f;   // Matches bar width at count 0, but should drain to zero when bar reaches 0
    float ammoMaxWidth = 185f;      // Matches to bar width at count full

    // Variables assigned in runtime
    private Weapon.WeaponDescriptor currentDescriptor;      // The object that's displayed here.
    [HideInInspector]
    public WeaponPickup currentComparisonPickup;

    /// <summary>
    /// Holds every Animator under this slot; SetComparison sets the Active bool on all of them
    /// together.
    /// </summary>
    Animator[] animator;

    /// <summary>
    /// Tracks the dry-fire flicker so repeated dry fires don't start overlapping ones.
    /// </summary>
    Job dryFireJob = null;

    private void Awake()
    {
        // Gathered once, so animators added under this slot later are not included.
        animator = GetComponentsInChildren<Animator>();

        // When moving to hands, hide ammo empty strip as it could potentially use unlocalized text
        if (ammoStripMaskObj != null)
        {
            ammoStripMaskObj.SetActive(false);
        }
    }

    public void Populate(Weapon.WeaponDescriptor withDescriptor, bool alreadyCarrying)
    {
        // If no weapon can be built from the descriptor, the whole slot is left unchanged,
        // including currentDescriptor.
        Weapon instance = Weapon.CreateFromDescriptor(withDescriptor);
        if (instance != null)
        {
            // Make sure background image is active now
            backgroundImage.gameObject.SetActive(true);

            // Fill Object too, but not if already carrying
            if (radialAnimator != null && radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
            {
                // Clears the radial display only while it is in the RadialFull state.
                radialAnimator.SetTrigger("Clear");
            }
            if (!alreadyCarrying)
            {
                flash.alpha = 1;
                // The equip sound plays only after the local player has spawned.
                if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.hasSpawned)
                {
                    SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon);
                }
            }

            // Move old guns back to their object pools first
            foreach (Weapon oldGun in weaponParentTransform.GetComponentsInChildren<Weapon>())
            {
                oldGun.Recycle();
            }

            // Turn off laser pointers
            foreach (LaserPointer laser in instance.GetComponentsInChildren<LaserPointer>())
            {
                laser.Hide();
            }

            // Stop any particles
            foreach (ParticleSystem ps in instance.GetComponentsInChildren<ParticleSystem>())
            {
                ps.Stop();
            }

            if ((int)withDescriptor.rarity < rarityColors.Length)
            {
                backgroundImage.color = rarityColors[(int)withDescriptor.rarity];
            }

            // Grab Thumbnail into the small preview screen of this slot, but not finialize here
            selectedThumbnail.sprite = instance.thumbnailImg;
            selectedThumbnail.color = Color.white;

            // To keep from average framerate cost of instance build time
            ObjectPoolManager.DestroyPooled(instance.gameObject);

            // Process Gun Statistics
            currentDescriptor = withDescriptor;
        }
    }

    /// <summary>
    /// Passing null, or a pickup without a descriptor, turns the comparison panel off.
    /// currentComparisonPickup is still set to that argument at the end.
    /// </summary>
    public void SetComparison(WeaponPickup forPickup)
    {
        Weapon instance = null;
        if (forPickup != null && forPickup.gunDescriptor != null)
        {
            instance = Weapon.CreateFromDescriptor(forPickup.gunDescriptor);
        }

        if (instance != null)
        {
            // Make sure comparisonbackground is active now
            if (currentComparisonPickup == null)
            {
                // Animators are switched on only when moving from no comparison to one, not when
                // replacing one comparison with another.
                foreach (Animator a in animator)
                {
                    a.SetBool("Active", true);
                }
            }

            PurgeComparisonContents();

            // Turn off laser pointers
            foreach (LaserPointer laser in instance.GetComponentsInChildren<LaserPointer>())
            {
                laser.Hide();
            }

            // Stop any particles
            foreach (ParticleSystem ps in instance.GetComponentsInChildren<ParticleSystem>())
            {
                ps.Stop();
            }

            if ((int)forPickup.gunDescriptor.rarity < rarityColors.Length)
            {
                comparisonBackgroundImage.color = rarityColors[(int)forPickup.gunDescriptor.rarity];
            }

            // Grab Thumbnail into the small preview screen of this slot, but not finialize here
            comparisonThumbnail.sprite = instance.thumbnailImg;
            comparisonThumbnail.color = Color.white;

            // To keep from average framerate cost of instance build time
            ObjectPoolManager.DestroyPooled(instance.gameObject);

            // Fill Stats
            SetStatVisual(damageStatImages, currentDescriptor != null ? currentDescriptor.damageStat : float.NegativeInfinity, forPickup.gunDescriptor.damageStat);
            SetStatVisual(rateOfFireStatImages, currentDescriptor != null ? currentDescriptor.rateOfFireStat : float.NegativeInfinity, forPickup.gunDescriptor.rateOfFireStat);
        }
        else
        {
            // Just make sure comparison is off
            foreach (Animator a in animator)
            {
                a.SetBool("Active", false);
            }
        }

        currentComparisonPickup = forPickup;
    }

    public void PurgeComparisonContents()
    {
        foreach (Weapon oldGun in comparisonGunParentTransform.GetComponentsInChildren<Weapon>())
        {
            oldGun.Recycle();
        }
    }

    /// <summary>
    /// Image 0 marks an increase, image 1 a decrease and image 2 no change. Comparisons with NaN
    /// are all false, so NaN falls through to the no-change image.
    /// </summary>
    private void SetStatVisual(Image[] withImages, float oldStat, float newStat)
    {
        if (withImages.Length != 3)
        {
            return;
        }

        if (newStat > oldStat)
        {
            withImages[0].enabled = true;
            withImages[1].enabled = false;
            withImages[2].enabled = false;
        }
        else if (newStat < oldStat)
        {
            withImages[0].enabled = false;
            withImages[1].enabled = true;
            withImages[2].enabled = false;
        }
        else
        {
            withImages[0].enabled = false;
            withImages[1].enabled = false;
            withImages[2].enabled = true;
        }
    }

    public void SelectComparedWeapon(WeaponPickup referencePickup)
    {
        // Acts only when the pickup passed in is the one being compared, and only once the local
        // player exists; its view ID is sent as the picker.
        if (currentComparisonPickup != null && currentComparisonPickup == referencePickup && NetworkedPlayer.myPlayer != null)
        {
            currentComparisonPickup.DoPickup(NetworkedPlayer.myPlayer.photonView.viewID);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (flash.alpha != 0)
        {
            // Mathf.Lerp clamps its factor at 1, so a frame longer than 0.2 seconds sets alpha
            // straight to 0. At 60 fps the factor is about 0.083, so alpha falls by about 8% per
            // frame.
            flash.alpha = Mathf.Lerp(flash.alpha, 0, 5.0f * Time.deltaTime);
        }
    }

    public void UpdateAmmo(int ammo, int capacity, int bonusCapacity)
    {
        if (!ammoText.gameObject.activeSelf)
        {
            ammoText.gameObject.SetActive(true);
        }

        // The plus marker shows only while there is bonus capacity.
        if (bonusCapacity > 0)
        {
            ammoText_plus.gameObject.SetActive(true);
        }
        else
        {
            ammoText_plus.gameObject.SetActive(false);
        }

        ammoText.text = ammo.ToString();

        if (currentAmmo != null)
        {
            // Fills against capacity plus bonus. For example, 15 ammo with capacity 20 and bonus
            // 10 gives 0.5. InverseLerp clamps to 0..1 and returns 0 when both ends are equal, so
            // a total capacity of 0 shows an empty bar.
            currentAmmo.fillAmount = Mathf.InverseLerp(0, capacity + bonusCapacity, ammo);
        }
    }

    public void GotAmmo()
    {
        StartCoroutine(Flicker(moreAmmo, ammoStripMaskObj));
    }

    public void DeniedAmmo()
    {
        StartCoroutine(Flicker(fullAmmo, ammoStripMaskObj));
    }

    public void DeniedAmmoNoWeapon()
    {
        StartCoroutine(Flicker(noGunNoAmmo));
    }

    public void DryFired()
    {
        if (dryFire != null)
        {
            // A new flicker is made only when none exists or the previous one reports that it is
            // not running.
            if (dryFireJob == null || !dryFireJob.running)
            {
                // only if not running
                dryFireJob = new Job(Flicker(dryFire), true);
            }
        }
    }

    /// <summary>
    /// Shows the image, and the mask if one is given, for the wait from Util.WaitForSeconds(0.2f,
    /// 0.1f), then hides both. A null image ends it at once, and the mask is never shown.
    /// </summary>
    IEnumerator Flicker(Image flickerImg, GameObject maskObj = null)
    {
        if (flickerImg == null)
        {
            yield break;
        }
        if (maskObj != null)
        {
            maskObj.SetActive(true);
        }
        flickerImg.enabled = true;
        yield return Util.WaitForSeconds(0.2f, 0.1f);
        flickerImg.enabled = false;
        if (maskObj != null)
        {
            maskObj.SetActive(false);
        }
        yield break;
    }
}
