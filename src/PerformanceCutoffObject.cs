using UnityEngine;

/// <summary>
/// An object with a detailed and a low-quality look; QualityControl picks which one shows.
/// </summary>
public class PerformanceCutoffObject : MonoBehaviour
{
	public static bool useLowQualityObjects;
}
