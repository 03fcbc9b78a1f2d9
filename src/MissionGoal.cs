using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum MissionGoal { EQUIP_PISTOL, EQUIP_SMG, EQUIP_SHOTGUN, EQUIP_RIFLE, EQUIP_HEAD, EQUIP_FACE, EQUIP_CHEST, EQUIP_LEGS, EQUIP_FEET, EQUIP_BACKPACK }
