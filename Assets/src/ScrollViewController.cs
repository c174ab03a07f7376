/*
 * Switches one ScrollRect between two content panels, the surgery list and the instruments. Each
 * Enable activates one panel, deactivates the other and points ScrollRect.content at it.
 * DisableInstrumentsContent hides both panels and the scrollbar and clears content. Registers
 * itself with CommonManager in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewController : MonoBehaviour
{
    public ScrollRect ScrollRect;
    public GameObject SurgeryListContent;
    public GameObject InstrumentsContent;
    private RectTransform surgeryRectTransform;
    private RectTransform instrumentRectTransform;

    void Awake()
    {
        CommonManager.Instance.SetScrollViewController(this);
        surgeryRectTransform = SurgeryListContent.GetComponent<RectTransform>();
        instrumentRectTransform = InstrumentsContent.GetComponent<RectTransform>();
    }

    public void EnableSurgeryListContent()
    {
        SurgeryListContent.SetActive(true);
        InstrumentsContent.SetActive(false);
        // The scrollbar's visibility is left as it was here.
        ScrollRect.content = surgeryRectTransform;
    }

    public void EnableInstrumentsContent()
    {
        InstrumentsContent.SetActive(true);
        SurgeryListContent.SetActive(false);
        ScrollRect.content = instrumentRectTransform;
        // The instrument grid relies on this scrollbar being active when it shifts and centres
        // tiles.
        ScrollRect.verticalScrollbar.gameObject.SetActive(true);
    }

    public void DisableInstrumentsContent()
    {
        InstrumentsContent.SetActive(false);
        SurgeryListContent.SetActive(false);
        ScrollRect.verticalScrollbar.gameObject.SetActive(false);
        // With content null the ScrollRect has nothing to move.
        ScrollRect.content = null;
    }

}
