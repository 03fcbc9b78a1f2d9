using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerSideSettings
{
	public static ServerSideSettings CurrentSettings() { throw new NotImplementedException(); }
	public bool lootSetupRecovery_onJoin;
	public bool allowRequestSetup;
	public bool allowRequestOnComparison;
	public bool ammoRecovery;
	public bool alternateGameEndMethod;
	public bool UsePopupAds() { throw new NotImplementedException(); }
}
