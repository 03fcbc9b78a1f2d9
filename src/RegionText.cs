/*
 * Shows the current cloud region whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionText : MonoBehaviour
{
	[SerializeField]
	private Text txt;

	void OnEnable()
	{
		txt.text = PhotonNetwork.CloudRegion.ToString();
	}
}
