/*
 * Shows a check mark for the selected server region. OnEnable marks the current region, and
 * ChangeRegion switches the network region only when the choice differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionPanel : MonoBehaviour
{	
	[SerializeField]
	private GameObject check_auto;
	[SerializeField]
	private GameObject check_us;
	[SerializeField]
	private GameObject check_eu;
	[SerializeField]
	private GameObject check_asia;
	[SerializeField]
	private GameObject check_sa;

	void OnEnable()
	{
		SetRegion(NetworkManagerWiz.serverRegion);
	}

	public void ChangeRegion(int _region)
	{	
		// The integer from the UI is cast directly, so button values have to match the E_REGION
		// values.
		E_REGION region = (E_REGION)_region;
		if (region != NetworkManagerWiz.serverRegion)
		{
			NetworkManagerWiz.Instance().ChangeRegion(region);
		}
		SetRegion(region);
	}

	private void SetRegion(E_REGION region)
	{
		check_auto.SetActive(region == E_REGION.AUTO);
		check_us.SetActive(region == E_REGION.US);
		check_eu.SetActive(region == E_REGION.EU);
		check_asia.SetActive(region == E_REGION.ASIA);
		check_sa.SetActive(region == E_REGION.SA);
	}
}
