using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the description text only while the pointer is over this item.
/// </summary>
public class ResultItemTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Text Description;

	// The Pointer Enter Event - MouseOver
	public void OnPointerEnter(PointerEventData eventData)
	{
		Description.gameObject.SetActive (true);
	}

	// The Pointer Exit Event - MouseOver Exit
	public void OnPointerExit(PointerEventData eventData)
	{
		Description.gameObject.SetActive (false);
	}
}
