/*
 * A UI slot that shows the thumbnail and rarity colour of the equipped clothing and compares it
 * with a nearby ClothingPickup. Populate records the equipped descriptor, and SetComparison later
 * reads it to set better, worse or equal arrows for armor and speed. SelectComparedClothing turns
 * a tap on the slot into a pickup request for the pickup being compared. Update fades out the
 * flash that Populate sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothingSlot : MonoBehaviour
{
	[SerializeField] private Image selectedThumbnail;
	[SerializeField] private Image comparisonThumbnail;
	[SerializeField] private RectTransform centerTransform;
	[SerializeField] private RectTransform clothingParentTransform;
	[SerializeField] private RectTransform scalerTransform;
	[SerializeField] private RectTransform leftLimit;
	[SerializeField] private RectTransform rightLimit;
	[SerializeField] private RectTransform bottomLimit;
	[SerializeField] private RectTransform topLimit;
	/// <summary>
	/// Indexed by the Rarity enum value. A rarity beyond the array's length leaves the background
	/// colour unchanged.
	/// </summary>
	[SerializeField] private Color[] rarityColors;
	[SerializeField] private Image backgroundImage;
	private GameObject contents;

	[SerializeField] private RectTransform comparisonCenterTransform;
	[SerializeField] private RectTransform comparisonClothingParentTransform;
	[SerializeField] private RectTransform comparisonScalerTransform;
	[SerializeField] private RectTransform comparisonLeftLimit;
	[SerializeField] private RectTransform comparisonRightLimit;
	[SerializeField] private RectTransform comparisonBottomLimit;
	[SerializeField] private RectTransform comparisonTopLimit;
	[SerializeField] private Image comparisonBackgroundImage;
	private GameObject contents_comparison;

	[SerializeField] private Image[] armorStatImages;
	[SerializeField] private Image[] speedStatImages;
	[SerializeField] private Image[] visibilityStatImages;
	[SerializeField] private Image[] capacityStatImages;
	[SerializeField] private Image[] healthStatImages;
	[SerializeField] private Image[] grenadeStatImages;

	[SerializeField] private CanvasGroup flash;
    [SerializeField] private Animator radialAnimator;

    /// <summary>
    /// Set by Populate. While it is null, comparisons treat the equipped stats as 0.
    /// </summary>
    private Clothing.ClothingComboDescriptor currentDescriptor;
	/// <summary>
	/// Non-null while a comparison is shown. SetComparison uses its change between null and
	/// non-null to switch the Active animator flag.
	/// </summary>
	[HideInInspector] public ClothingPickup currentComparisonPickup;

	/// <summary>
	/// Every Animator on this object and its children, gathered once in Awake.
	/// </summary>
	private Animator[] animator;

	private void Awake()
	{
		animator = GetComponentsInChildren<Animator>();
	}

	public void Populate(Clothing.ClothingComboDescriptor withDescriptor)
	{
		// A null descriptor, or one with no parts, leaves the slot unchanged.
		if (withDescriptor == null || withDescriptor.clothingParts.Length == 0)
		{
			return;
		}

        if(radialAnimator != null)
        {
            // A radial animator that is in its RadialFull state is reset with the Clear trigger.
            if (radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
            {
                radialAnimator.SetTrigger("Clear");
            }
        }

        backgroundImage.gameObject.SetActive(true);
		// The flash starts fully opaque and is faded out by Update.
		flash.alpha = 1.0f;
        SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Clothing, 1f);

        if (contents != null)
		{
			ObjectPoolManager.DestroyPooled(contents.gameObject);
		}

		foreach (var clothingDescriptor in withDescriptor.clothingParts)
		{
			// The thumbnail comes from the first part whose prefab has a Clothing component. The
			// instance is needed only for its sprite and goes straight back to the pool.
			Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab(clothingDescriptor.id).GetComponent<Clothing>();
			if (clothing != null)
			{
				selectedThumbnail.sprite = clothing.thumbnailImg;
				selectedThumbnail.color = Color.white;
				ObjectPoolManager.DestroyPooled(clothing.gameObject);
				break;
			}
		}

        if ((int)withDescriptor.rarity < rarityColors.Length)
        {
            backgroundImage.color = rarityColors[(int)withDescriptor.rarity];
        }

        Util.SetLayerRecursively(clothingParentTransform.gameObject, LayerMask.NameToLayer("UI"));

        currentDescriptor = withDescriptor;
	}

	public void SetComparison(ClothingPickup forPickup)
	{
		if (forPickup == null)
		{
			// Clearing turns Active off only if a comparison was being shown.
			// currentComparisonPickup becomes null below either way.
			if (currentComparisonPickup != null)
			{
				foreach (Animator t in animator)
				{
					t.SetBool("Active", false);
				}
			}
		}
		else
		{
			// A pickup with no descriptor parts is ignored, and the previous comparison stays
			// current.
			if (forPickup.descriptor == null || forPickup.descriptor.clothingParts.Length == 0)
			{
				return;
			}

			if (currentComparisonPickup == null)
			{
                // The animators are switched on only when starting from no comparison, so moving
                // from one pickup to another does not set the flag again.
                foreach (Animator t in animator)
                {
                    t.SetBool("Active", true);
                }
            }

			PurgeComparisonContents();

			foreach (var clothingDescriptor in forPickup.descriptor.clothingParts)
			{
				Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab(clothingDescriptor.id).GetComponent<Clothing>();
				if (clothing != null)
				{
					comparisonThumbnail.sprite = clothing.thumbnailImg;
					comparisonThumbnail.color = Color.white;
					ObjectPoolManager.DestroyPooled(clothing.gameObject);
					break;
				}
			}

			Util.SetLayerRecursively(comparisonClothingParentTransform.gameObject, LayerMask.NameToLayer("UI"));

			if ((int)forPickup.descriptor.rarity < rarityColors.Length)
			{
				comparisonBackgroundImage.color = rarityColors[(int)forPickup.descriptor.rarity];
			}

			// Only the armor and speed arrows are set here; the other stat image arrays are left
			// as they are.
			SetStatVisual(armorStatImages, currentDescriptor != null ? currentDescriptor.armorStat : 0.0f, forPickup.descriptor.armorStat);
			SetStatVisual(speedStatImages, currentDescriptor != null ? currentDescriptor.speedStat : 0.0f, forPickup.descriptor.speedStat);
		}

		currentComparisonPickup = forPickup;
	}

	public void PurgeComparisonContents()
	{
		if (contents_comparison != null)
		{
			ObjectPoolManager.DestroyPooled(contents_comparison.gameObject);
		}
	}

	/// <summary>
	/// Makes differently colored arrow visible based on comparison of stats
	/// </summary>
	private void SetStatVisual(Image[] withImages, float oldStat, float newStat)
	{
		// Should always be 3, no divisbility check required
		if (withImages.Length != 3) return;

		// new is greater than old; is better
		if (newStat > oldStat)
		{
			// Index 0 means better, 1 worse and 2 equal, and exactly one stays enabled. Example:
			// oldStat 2 and newStat 3 enable only index 0.
			Util.LogFormat("Setting stats for {0} BETTER", this.name);
			withImages[0].enabled = true;
			withImages[1].enabled = false;
			withImages[2].enabled = false;
		}
		else if (newStat < oldStat)
		{
			Util.LogFormat("Setting stats for {0} WORSE", this.name);
			withImages[0].enabled = false;
			withImages[1].enabled = true;
			withImages[2].enabled = false;
		}
		else
		{
			Util.LogFormat("Setting stats for {0} EQUAL", this.name);
			withImages[0].enabled = false;
			withImages[1].enabled = false;
			withImages[2].enabled = true;
		}
	}

	public void SelectComparedClothing(ClothingPickup referencePickup)
	{
		// Only the pickup currently being compared can be picked up, so a stale reference does
		// nothing. The request carries the local player's view id.
		if (currentComparisonPickup != null && currentComparisonPickup == referencePickup)
		{
			if (NetworkedPlayer.myPlayer != null)
			{
				currentComparisonPickup.DoPickup(NetworkedPlayer.myPlayer.photonView.viewID);
			}
		}
	}

	private void Update()
	{
		// fade out the flash
		if (flash.alpha != 0.0f)
		{
			// Each frame the alpha moves 5 × deltaTime of the way to 0, about 8% at 60 fps, which
			// gives an exponential fade.
			flash.alpha = Mathf.Lerp(flash.alpha, 0.0f, 5.0f * Time.deltaTime);
		}
	}
}
