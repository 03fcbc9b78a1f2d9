using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum GameSound { Gameplay_ParachuteClose, Gameplay_Grenade_Bounce, Menu_DailyPrize, Menu_DailyBoxReset, Menu_TitleSound, Gameplay_Equip_Clothing, Menu_gunLoad, Menu_Coin_ChaChing, Tutorial_LongBeep, Tutorial_ShortBeep, Menu_Switch, Gameplay_StartStinger, Menu_TitleShotgun, Gameplay_Pickup_SMG, Gameplay_Pickup_SHOTGUN, Gameplay_Pickup_RIFLE, Gameplay_Equip_Weapon }
