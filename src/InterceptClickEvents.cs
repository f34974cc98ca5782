/*
 * Its empty pointer handlers claim click, down and up events on this object, so the EventSystem
 * stops at it instead of passing them to parent handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InterceptClickEvents : MonoBehaviour, 
	IPointerClickHandler,
	IPointerDownHandler,
	IPointerUpHandler
{
	public void OnPointerClick (PointerEventData eventData)
	{
	}

	public void OnPointerDown (PointerEventData eventData)
	{
	}

	public void OnPointerUp (PointerEventData eventData)
	{
	}
}
