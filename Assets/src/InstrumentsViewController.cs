/*
 * Builds a grid of instrument tiles that mirrors SurgeryManager.Instance.SelectedInstrumentList,
 * so the tile at index i always stands for the instrument at list index i. AddInstrument appends
 * to both lists, and an inventory-mode click removes from both at the same index. A tile click
 * does one of two things, chosen by isInventoryMode: it either highlights the tile and makes it
 * the current instrument, or it removes the tile. All highlighting works by recolouring the
 * prefab's child objects "InstrumentItem", "HeaderImage", "InstrumentBack" and "StatIcon", found
 * by name. ShowInstrumentsPanel must run first, because it creates instrumentItems, and Clear lets
 * it run again.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Enums;
using CutChecker.Common;
using ImageConvert;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class InstrumentsViewController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set in Awake; the most recent Awake wins.
    /// </summary>
    private static InstrumentsViewController instance;
    public GameObject InstrumentItemPrefad;

    private bool isShow;
    private Image icon;
    /// <summary>
    /// Index into instrumentItems of the tile picked by a click, or -1 when none is picked.
    /// </summary>
    private int currentItem = -1;
    /// <summary>
    /// Decides whether a tile click selects the tile (false) or removes it (true).
    /// </summary>
    private bool isInventoryMode;

    private InstrumentDescriptionController instrumentDescriptionController;
    /// <summary>
    /// Index set by ChooseInstrument, or -1 for none; it is adjusted when tiles before it are
    /// removed.
    /// </summary>
    private int lastAddedInstrumentIndex = -1;
    private bool instrumentSelectInit;

    public Sprite AddedSprite;
    public Sprite UnusedSprite;

    public static InstrumentsViewController Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
        instrumentDescriptionController = GetComponent<InstrumentDescriptionController>();
        // The panel starts hidden, while Instance stays usable.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Null until ShowInstrumentsPanel runs; ResetAllSelections and Clear return early on null.
    /// </summary>
    public List<GameObject> instrumentItems { get; private set; }

    public void EnableInventoryMode()
    {
        isInventoryMode = true;
    }

    public void EnableManipulationMode()
    {
        isInventoryMode = false;
        // Outside the Manipulation and Inventory screens only the mode flag changes and no
        // highlight is restored.
        if (SurgeryManager.Instance.CurrentScreen != Screens.Manipulation &&
            SurgeryManager.Instance.CurrentScreen != Screens.Inventory) return;
        // Clears every tile first so the restored highlight is the only one.
        ResetAllSelections();
        if (lastAddedInstrumentIndex >= 0)
        {
            GameObject i = instrumentItems[lastAddedInstrumentIndex];
            var image = i.transform.Find("InstrumentItem").GetComponent<Image>();
            image.color = Colors.SelectedColor;
            image.transform.Find("HeaderImage").GetComponent<Image>().color = Colors.SelectedColorOutline;

            GameObject back = i.transform.Find("InstrumentBack").gameObject;
            back.SetActive(true);
            back.GetComponent<Image>().color = Colors.SelectedColorOutline;

            SurgeryManager.Instance.SetCurrentInstrument(currentItem);
            var sp = image.transform.Find("Icon").GetComponent<Image>().sprite;
            // The same index serves both lists because tiles and SelectedInstrumentList stay
            // aligned.
            var instrument = SurgeryManager.Instance.SelectedInstrumentList[lastAddedInstrumentIndex];
            instrumentDescriptionController.SetDescription(sp, instrument.Name, instrument.Description);
            // Leaves the manager's current instrument at the chosen tile's index.
            SurgeryManager.Instance.SetCurrentInstrument(lastAddedInstrumentIndex);
        }
    }

    public void ClearDescription()
    {
        instrumentDescriptionController.ClearDescription();
    }

    private void AddHand()
    {
        AddInstrument(SurgeryManager.Instance.Hand, false);
    }

    /// <summary>
    /// Disables the first Button found in each tile; nothing in this class enables them again.
    /// </summary>
    public void BlockSelectedInstruments()
    {
        foreach (GameObject instrumentItem in instrumentItems)
        {
            Button button = instrumentItem.GetComponentInChildren<Button>();
            button.interactable = false;
        }
    }

    /// <summary>
    /// Skips instruments already in SelectedInstrumentList, compared by Contains. Otherwise it
    /// appends to both lists, so the new tile's index is the list count minus one. It needs
    /// instrumentItems to exist already.
    /// </summary>
    public void AddInstrument(Instrument instrument, bool add)
    {
        if (SurgeryManager.Instance.SelectedInstrumentList.Contains(instrument))
            return;

        SurgeryManager.Instance.SelectedInstrumentList.Add(instrument);
        GameObject instumentRect = Instantiate(InstrumentItemPrefad);
        RectTransform rectTransform = instumentRect.GetComponent<RectTransform>();

        Text text = instumentRect.GetComponentInChildren<Text>();
        text.text = instrument.Name;
        var item = rectTransform.Find("InstrumentItem");
        Image image = item.Find("Icon").gameObject.GetComponent<Image>();
        image.sprite = ImageConverter.GetSpriteFromBitmap(instrument.Image);
        // Passing false keeps the prefab's local layout values rather than its world position
        // under the grid.
        instumentRect.transform.SetParent(transform, false);

        rectTransform.localScale = Vector3.one;
        // Subtracting z from itself sets local z to 0, so the tile lies flat in the canvas
        // whatever the prefab holds.
        rectTransform.localPosition -= new Vector3(0, 0, rectTransform.localPosition.z);
        instrumentItems.Add(instumentRect);

        var outline = item.transform.Find("HeaderImage").GetComponent<Image>();
        outline.color = Colors.InstrumentHeaderColor;
        // The lambda captures this tile and its instrument. The index is looked up with IndexOf at
        // click time because earlier removals shift positions.
        item.GetComponent<Button>().onClick.AddListener(() =>
            {
                ResetAllSelections();
                // Resets the previously clicked tile again, giving its back panel NoneColor where
                // ResetSelection(int) gives the header colour.
                if (currentItem >= 0)
                {
                    GameObject back = instrumentItems[currentItem].transform.Find("InstrumentBack").gameObject;
                    back.GetComponent<Image>().color = Colors.NoneColor;
                    back.SetActive(false);

                    var tmpImage = instrumentItems[currentItem].transform.Find("InstrumentItem").GetComponent<Image>();
                    tmpImage.color = Colors.NoneColor;
                    tmpImage.transform.Find("HeaderImage").GetComponent<Image>().color = Colors.InstrumentHeaderColor;
                }

                currentItem = instrumentItems.IndexOf(instumentRect);
                image = item.GetComponent<Image>();
                if (currentItem >= 0)
                {
                    if (isInventoryMode)
                    {
                        // The hand tile cannot be removed; the click ends with nothing
                        // highlighted.
                        if (instrument.Equals(SurgeryManager.Instance.Hand)) return;
                        // Every non-hand instrument needs an entry in instrument2Go, otherwise the
                        // dictionary throws. Its inventory tile is recoloured to show it is no
                        // longer chosen.
                        GameObject go = SurgeryManager.Instance.inventoryViewController.instrument2Go[instrument];
                        Image im = go.transform.Find("InstrumentItem").GetComponent<Image>();
                        im.color = Colors.NoneColor;
                        // Removes the same index from both lists so they stay aligned.
                        SurgeryManager.Instance.SelectedInstrumentList.RemoveAt(currentItem);
                        SurgeryManager.Instance.SetCurrentInstrument(-1);
                        Destroy(instumentRect);
                        instrumentItems.RemoveAt(currentItem);

                        // Tiles after a removed one shift down by one. For example, removing index
                        // 1 while the last added is 3 makes it 2. A tile removed after the last
                        // added one leaves it where it is.
                        if (currentItem == lastAddedInstrumentIndex)
                        {
                            lastAddedInstrumentIndex = -1;
                        }
                        else if (currentItem < lastAddedInstrumentIndex)
                        {
                            lastAddedInstrumentIndex--;
                        }

                        currentItem = -1;
                        // The removed inventory tile is passed in only for its height.
                        ResizeInstumentGroup(go);
                    }
                    else
                    {
                        // Selection mode: shows the back panel, makes this index current and shows
                        // the description.
                        GameObject back = rectTransform.Find("InstrumentBack").gameObject;
                        back.SetActive(true);
                        back.GetComponent<Image>().color = Colors.SelectedColorOutline;
                        SurgeryManager.Instance.SetCurrentInstrument(currentItem);
                        var sp = item.Find("Icon").GetComponent<Image>().sprite;
                        instrumentDescriptionController.SetDescription(sp, instrument.Name, instrument.Description);
                    }
                }

                return;
            });
    }

    /// <summary>
    /// Once the tile count becomes a multiple of the grid's column constraint, a row has vanished.
    /// If the scrollbar is visible, the content then moves down by one tile height. For example,
    /// with 3 columns, going from 7 tiles to 6 gives 6 % 3 = 0, so it shifts; going from 8 to 7
    /// gives 1, so it does not.
    /// </summary>
    private void ResizeInstumentGroup(GameObject instrument)
    {
        int c = GetComponent<GridLayoutGroup>().constraintCount;
        int count = SurgeryManager.Instance.SelectedInstrumentList.Count;
        int mod = count % c;
        Scrollbar scrollbarVertical = transform.parent.GetComponent<ScrollViewController>().ScrollRect.verticalScrollbar;

        if ((mod < 1) && (scrollbarVertical.isActiveAndEnabled))
        {
            var rt = GetComponent<RectTransform>();
            float y = rt.localPosition.y - instrument.GetComponent<RectTransform>().sizeDelta.y;
            rt.localPosition = new Vector2(rt.localPosition.x, y);
        }
    }

    /// <summary>
    /// Repeat calls do nothing until Clear resets isShow. It adds the hand before the given
    /// instruments, and duplicates are skipped by AddInstrument.
    /// </summary>
    public void ShowInstrumentsPanel(List<Instrument> instruments)
    {
        if (isShow) return;
        instrumentItems = new List<GameObject>();
        AddHand();

        foreach (Instrument instrument in instruments)
        {
            AddInstrument(instrument, false);
        }

        isShow = true;
    }

    /// <summary>
    /// Acts only when a tile is picked. Besides the visuals, it clears the cursor and the
    /// description, and it sets both currentItem and the manager's current instrument to -1.
    /// </summary>
    public void ResetSelection()
    {
        if (currentItem >= 0)
        {
            CursorController.Instance.SetCursor(null);
            ClearDescription();
            GameObject back = instrumentItems[currentItem].transform.Find("InstrumentBack").gameObject;
            back.GetComponent<Image>().color = Colors.NoneColor;
            back.SetActive(false);

            var image = instrumentItems[currentItem].transform.Find("InstrumentItem").GetComponent<Image>();
            image.color = Colors.NoneColor;
            image.transform.Find("HeaderImage").GetComponent<Image>().color = Colors.InstrumentHeaderColor;
            image = image.transform.Find("StatIcon").GetComponent<Image>();
            image.gameObject.SetActive(false);
            currentItem = -1;
            SurgeryManager.Instance.SetCurrentInstrument(currentItem);
        }
    }

    /// <summary>
    /// Same visual reset for any index, but currentItem and the manager are left unchanged. An
    /// index past the end makes the list indexer throw.
    /// </summary>
    public void ResetSelection(int index)
    {
        if (index >= 0)
        {
            CursorController.Instance.SetCursor(null);
            ClearDescription();
            GameObject back = instrumentItems[index].transform.Find("InstrumentBack").gameObject;
            back.GetComponent<Image>().color = Colors.InstrumentHeaderColor;
            back.SetActive(false);

            var image = instrumentItems[index].transform.Find("InstrumentItem").GetComponent<Image>();
            image.color = Colors.NoneColor;
            image.transform.Find("HeaderImage").GetComponent<Image>().color = Colors.InstrumentHeaderColor;
            image = image.transform.Find("StatIcon").GetComponent<Image>();
            image.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Also hides every tile's StatIcon, so added or unused badges disappear along with highlights.
    /// </summary>
    public void ResetAllSelections()
    {
        if (instrumentItems == null) return;
        for (int i = 0; i < instrumentItems.Count; i++)
        {
            ResetSelection(i);
        }
    }

    /// <summary>
    /// Applies the help colours and scrolls to the tile. It returns false for any index outside the
    /// list, negative included, and it does not change the current selection.
    /// </summary>
    public bool SelectInstrument(int itemIndex)
    {
        GameObject instrument;
        try
        {
            instrument = instrumentItems[itemIndex];
        }
        catch (ArgumentOutOfRangeException ex)
        {
            Debug.LogFormat("Error: {0}", ex.ToString());
            return false;
        }

        var image = instrument.transform.Find("InstrumentItem").GetComponent<Image>();
        image.color = Colors.HelpColor;
        image.transform.Find("HeaderImage").GetComponent<Image>().color = Colors.HelpColorOutline;
        CenteringOnSelectedInstrument(instrument);

        GameObject panel = instrument.transform.Find("InstrumentBack").gameObject;
        panel.SetActive(true);
        panel.GetComponent<Image>().color = Colors.HelpColorOutline;
        return true;
    }

    /// <summary>
    /// A scrollbar value of 1 is the top and 0 the bottom. For example, content 1000 high and a
    /// tile at y -250 give 1 - 250/1000 = 0.75.
    /// </summary>
    private void CenteringOnSelectedInstrument(GameObject item)
    {
        RectTransform rt = item.GetComponent<RectTransform>();
        float content = rt.parent.GetComponent<RectTransform>().rect.size.y;
        float pos = rt.anchoredPosition.y;
        Scrollbar scrollbarVertical = transform.parent.GetComponent<ScrollViewController>().ScrollRect.verticalScrollbar;
        scrollbarVertical.value = 1 - Mathf.Abs(pos) / content;
    }

    /// <summary>
    /// Only records the index; the highlight appears at the next EnableManipulationMode.
    /// </summary>
    public void ChooseInstrument(int itemIndex)
    {
        lastAddedInstrumentIndex = itemIndex;
    }

    /// <summary>
    /// Destroys the tiles and resets the indices and flags so ShowInstrumentsPanel builds afresh;
    /// SelectedInstrumentList is not touched here.
    /// </summary>
    public void Clear()
    {
        if (instrumentItems == null) return;
        foreach (var item in instrumentItems)
        {
            Destroy(item);
        }

        instrumentItems.Clear();
        currentItem = -1;
        lastAddedInstrumentIndex = -1;
        isShow = false;
        instrumentSelectInit = false;
    }

    /// <summary>
    /// An index out of range is logged and ignored.
    /// </summary>
    private void SelectUnusedInstrument(int itemIndex)
    {
        GameObject instrument;
        try
        {
            instrument = instrumentItems[itemIndex];
        }
        catch (ArgumentOutOfRangeException ex)
        {
            Debug.LogFormat("Error: {0}", ex.ToString());
            return;
        }

        var image = instrument.transform.Find("InstrumentItem").Find("StatIcon").GetComponent<Image>();
        image.sprite = UnusedSprite;
        image.gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps each instrument to its tile through its SelectedInstrumentList index. It skips the hand
    /// by reference and ignores instruments not in the list.
    /// </summary>
    public void SelectUnusedInstruments(List<Instrument> instruments)
    {
        foreach (Instrument instrument in instruments)
        {
            if (instrument == SurgeryManager.Instance.Hand)
                continue;
            int index = SurgeryManager.Instance.SelectedInstrumentList.IndexOf(instrument);
            if (index >= 0)
                SelectUnusedInstrument(index);
        }
    }

    private void SelectAddedInstrument(int itemIndex)
    {
        GameObject instrument;
        try
        {
            instrument = instrumentItems[itemIndex];
        }
        catch (ArgumentOutOfRangeException ex)
        {
            Debug.LogFormat("Error: {0}", ex.ToString());
            return;
        }

        var image = instrument.transform.Find("InstrumentItem").Find("StatIcon").GetComponent<Image>();
        image.sprite = AddedSprite;
        image.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same mapping as SelectUnusedInstruments, but it shows AddedSprite.
    /// </summary>
    public void SelectAddedInstruments(List<Instrument> instruments)
    {
        foreach (Instrument instrument in instruments)
        {
            if (instrument == SurgeryManager.Instance.Hand)
                continue;
            int index = SurgeryManager.Instance.SelectedInstrumentList.IndexOf(instrument);
            if (index >= 0)
                SelectAddedInstrument(index);
        }
    }
}
