using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar over a player; a teammate's also shows its number in its colour.
/// </summary>
public class HealthBar : MonoBehaviour
{
	[SerializeField] private Text numberText;
	[SerializeField] private Image teamIcon;

	public void MarkAsTeamMember(int number, Color color)
	{
		numberText.text = number.ToString();
		teamIcon.color = color;
	}
}
