using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthBar : UnityEngine.MonoBehaviour
{
	public void MarkAsTeamMember(int number, Color color) { throw new NotImplementedException(); }
}
