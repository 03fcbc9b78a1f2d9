using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button of the tutorial screen that counts as pressed while a finger holds it.
/// </summary>
public class TutorialButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool isPressed;

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isPressed = false;
	}
}
