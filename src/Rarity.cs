using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum Rarity { COMMON, UNCOMMON, RARE, COUNT }
