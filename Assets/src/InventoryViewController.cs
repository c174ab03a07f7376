/*
 * Builds the instrument inventory screen from a flat instrument list and tracks which item is
 * highlighted as a hint. SetInstruments groups the instruments by type, creates one group panel
 * per type and one clickable item per instrument, and fills two dictionaries that map item objects
 * to instruments and back. SelectInstrument uses the reverse map to find and outline one item and
 * scroll to it, storing it in instrumentToSelect. ResetSelection later restores that item's
 * colours. Clicking the hinted item also runs the continue button's handler, which clears the hint
 * and hands control back to the surgery scene. SetInstruments must run before SelectInstrument,
 * because it creates the dictionaries that SelectInstrument reads.
 */
using Assets.Scripts.Data;
using CutChecker.Common;
using ImageConvert;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Контроллер инвентаря
/// </summary>
public class InventoryViewController : MonoBehaviour
{
    /// <summary>
    /// Префаб группы инструментов
    /// </summary>
    public GameObject InstrumentGroupPrefab;

    /// <summary>
    /// Префаб инструмента
    /// </summary>
    public GameObject InstrumentPrefab;

    /// <summary>
    /// Компонент содержимого
    /// </summary>
    public RectTransform Content;

    /// <summary>
    /// Кнопка продолжения
    /// </summary>
    public Button ContinueButton;

    /// <summary>
    /// Текст превью
    /// </summary>
    public Text PreviewText;

    /// <summary>
    /// Ползунок справа
    /// </summary>
    public Scrollbar Scrollbar;

    /// <summary>
    /// Словарь : Префаб инструмента - инструмент
    /// </summary>
    internal Dictionary<GameObject, Instrument> go2Instrument;

    /// <summary>
    /// Словарь : Инструмент - префаб инструмента
    /// </summary>
    internal Dictionary<Instrument, GameObject> instrument2Go;

    // Словарь : Тип инструмента - список инструмента
    private Dictionary<InstrumentType, List<Instrument>> instrumentsDictionary;

    // Список групп инструментов
    private List<GameObject> instrumentGroups;

    //Признак проматывания диалога
    private bool showText;

    //Инструмент для выбора
    private GameObject instrumentToSelect;

    private void Awake()
    {
        // Registers with SurgeryManager first and then hides the panel, so it stays out of view
        // until the surgery flow activates it.
        SurgeryManager.Instance.SetInventoryViewController(this);

        gameObject.SetActive(false);
        // Leaving the inventory resets the hint highlight, re-enables the toolbar's inventory and
        // help access, and switches the instruments view back to manipulation before
        // SurgeryManager hides this panel.
        ContinueButton.onClick.AddListener(() =>
        {
            //сброс выбранных инструментов
            ResetSelection();
            //разблокирование инвентаря
            CommonManager.Instance.EnableInventoryButton();
            //блокирование кнопки помощи
            CommonManager.Instance.SetHelpAccess(true);
            InstrumentsViewController.Instance.EnableManipulationMode();
            //продолжение хирургического сценария
            SurgeryManager.Instance.HideInventory();
        });
    }

    private void OnEnable()
    {
        // Each time the panel is shown, the timer is hidden, the continue button is shown, the
        // main panel is disabled and earlier selections in the instruments view are cleared.
        ProgressBarController.Instance.SetActive(false);
        ContinueButtonViewController.Instance.SetActive(true);
        CommonManager.Instance.SetTitle(Titles.Instruments);
        MainPanelController.Instance.Disable();
        InstrumentsViewController.Instance.ResetAllSelections();
        CommonManager.Instance.TitleViewController.SetLogoutButtonInteractable(true);
        PreviewText.text = $"Выберите инструменты для выполнения операции \"{CommonManager.Instance.CurrentSurgeryName}\"";
    }

    /// <summary>
    /// Показать текст
    /// </summary>
    public void ShowText()
    {
        // The showText flag makes ShowText and HideText idempotent, so repeated calls don't toggle
        // the texts or re-anchor the view twice.
        if (!showText)
        {
            transform.Find("TextA").gameObject.SetActive(true);
            transform.Find("TextB").gameObject.SetActive(true);
            RectTransform view = transform.Find("Scroll View") as RectTransform;
            // Lowers the scroll view's top anchor to 83% of the panel height, leaving the upper
            // strip for TextA and TextB; HideText restores it to full height.
            view.anchorMax = new Vector2(1f, 0.83f);
            showText = true;
        }
    }

    /// <summary>
    /// Скрыть текст
    /// </summary>
    public void HideText()
    {
        if (showText)
        {
            transform.Find("TextA").gameObject.SetActive(false);
            transform.Find("TextB").gameObject.SetActive(false);
            RectTransform view = transform.Find("Scroll View") as RectTransform;
            view.anchorMax = new Vector2(1f, 1f);
            showText = false;
        }
    }

    /// <summary>
    /// Внести инструменты в инвентарь
    /// </summary>
    /// <param name="instruments">Инструменты</param>
    public void SetInstruments(List<Instrument> instruments)
    {
        //словарь: тип инструмента - список инструментов
        instrumentsDictionary = new Dictionary<InstrumentType, List<Instrument>>();
        //словарь: панель в инвентаре - инструмент
        go2Instrument = new Dictionary<GameObject, Instrument>();
        //словарь: инструмент - панель в инвентаре
        instrument2Go = new Dictionary<Instrument, GameObject>();
        // Groups instruments by their Type, keeping input order within each group.
        foreach (var instrument in instruments)
        {
            //если в словарь нет такого типа, добавляем
            if (!instrumentsDictionary.TryGetValue(instrument.Type, out List<Instrument> instList))
            {
                // After adding the empty list, it is fetched again so that instList refers to the
                // stored list that receives the instrument below.
                instrumentsDictionary.Add(instrument.Type, new List<Instrument>());
                instrumentsDictionary.TryGetValue(instrument.Type, out instList);
            }
            instList.Add(instrument);
        }

        //высота контента
        float contentHeight = 0;
        // The groups of an earlier operation are removed, so a new start lists each group once.
        if (instrumentGroups != null)
            foreach (var group in instrumentGroups) Destroy(group);
        //список групп инструментов
        instrumentGroups = new List<GameObject>();
        // Groups are stacked downward from y = 0. For example, with two groups 200 and 150 high
        // plus a 3-unit gap, they sit at 0 and -203, and contentHeight ends at -356.
        foreach (var t in instrumentsDictionary.Keys)
        {
            //добавление группы инструментов
            GameObject instrumentGroupObject = Instantiate(InstrumentGroupPrefab);
            instrumentGroupObject.transform.SetParent(Content, false);
            // This local named transform shadows the component's own transform, which is why
            // base.transform is used further down for the panel itself.
            RectTransform transform = instrumentGroupObject.GetComponent<RectTransform>();
            instrumentGroupObject.transform.localScale = Vector3.one;
            // Keeps x and y but zeroes the local z after parenting, so groups lie flat on the
            // canvas.
            instrumentGroupObject.transform.localPosition -= new Vector3(0, 0, instrumentGroupObject.transform.localPosition.z);
            InstrumentGroupController instrumentGroupController = instrumentGroupObject.GetComponent<InstrumentGroupController>();
            //текст в группе
            instrumentGroupController.SetText(t.Name);
            //добавление инструментов в группу
            if (!instrumentsDictionary.TryGetValue(t, out List<Instrument> instList))
            {
                break;
            }
            foreach (var instrument in instList)
            {
                //добавление инструментов
                GameObject instrumentGO = Instantiate(InstrumentPrefab);
                // Each item object is named after the instrument's Id.
                instrumentGO.name = instrument.Id;
                RectTransform instTransform = instrumentGO.GetComponent<RectTransform>();
                Text text = instrumentGO.GetComponentInChildren<Text>();
                text.text = instrument.Name;
                Transform back = instTransform.Find("InstrumentItem");
                var image = back.Find("Icon").gameObject.GetComponent<Image>();//иконка инструмента
                image.sprite = ImageConverter.GetSpriteFromBitmap(instrument.Image);
                var backImage = back.GetComponent<Image>();//фон инструмента
                // The item is parented here first; AddItem then moves it under the group's
                // Content.
                instrumentGO.transform.SetParent(base.transform);
                instTransform.localScale = Vector3.one;
                instTransform.localPosition -= new Vector3(0, 0, instTransform.localPosition.z);

                //выделение цветом инструментов в выбранном списке
                if (SurgeryManager.Instance.SelectedInstrumentList.Contains(instrument))
                {
                    // Instruments already chosen in SurgeryManager start out tinted with the
                    // selected colour.
                    image.color = Colors.SelectedColor;
                    backImage.color = Colors.SelectedColor;
                }

                //обработка нажатия кнопки
                instrumentGO.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    // A click clears the hint highlight, tints the clicked item, and adds its
                    // instrument to the instruments view through the item-to-instrument map.
                    ResetSelection();
                    image.color = Colors.SelectedColor;
                    backImage.color = Colors.SelectedColor;

                    if (go2Instrument.TryGetValue(instrumentGO, out Instrument ins))
                    {
                        InstrumentsViewController.Instance.AddInstrument(ins, true);
                    }
                    // Clicking the hinted item also chooses that instrument by its index in
                    // SelectedInstrumentList and then closes the inventory through the continue
                    // button's handler.
                    if (instrumentGO.Equals(instrumentToSelect))
                    {
                        Instrument selectedInstrument = null;
                        go2Instrument.TryGetValue(instrumentGO, out selectedInstrument);
                        InstrumentsViewController.Instance.ChooseInstrument(SurgeryManager.Instance.SelectedInstrumentList.IndexOf(selectedInstrument));
                        ContinueButton.onClick.Invoke();
                    }
                });
                //добавляем в словарь
                go2Instrument.Add(instrumentGO, instrument);
                // An instrument that appears twice in the input makes Dictionary.Add throw, so the
                // list must hold each instrument once.
                instrument2Go.Add(instrument, instrumentGO);
                //добавляем инструменты в группу
                instrumentGroupController.AddItem(instrumentGO.transform);
            }

            // Resize sets the group's height from its item count. It must run before the group's
            // rect height is read for stacking.
            instrumentGroupController.Resize();
            //установка позиции группы
            transform.localPosition = new Vector3(0, contentHeight, 0);
            //высчитывание контента
            contentHeight -= transform.rect.size.y + 3;
            //добавляем в список
            instrumentGroups.Add(instrumentGroupObject);
        }

        // The content height becomes the total stacked height, 356 in the example above, and the
        // content is scrolled back to the top.
        Content.sizeDelta = new Vector2(Content.sizeDelta.x, -contentHeight);
        Content.localPosition = new Vector2(Content.localPosition.x, 0);
    }

    /// <summary>
    /// Выделить инструмент в списке
    /// </summary>
    /// <param name="instrument">Инструмент</param>
    public void SelectInstrument(Instrument instrument)
    {
        ResetSelection();
        // If the instrument is not in the inventory, TryGetValue leaves instrumentToSelect null,
        // so no item is outlined and the hint target is cleared.
        if (instrument2Go.TryGetValue(instrument, out instrumentToSelect))
        {
            GameObject instrumentOutline = instrumentToSelect.transform.Find("InstrumentBack").gameObject;
            instrumentOutline.SetActive(true);
            instrumentOutline.GetComponent<Image>().color = Colors.HelpColorOutline;
            GameObject instrumentItem = instrumentToSelect.transform.Find("InstrumentItem").gameObject;
            instrumentItem.GetComponent<Image>().color = Colors.HelpColor;
            instrumentItem.transform.Find("HeaderImage").gameObject.GetComponent<Image>().color = Colors.HelpColorOutline;
            CenteringOnSelectedInstrument();
        }
    }

    /// <summary>
    /// Центрировать на выбранном инструменте
    /// </summary>
    public void CenteringOnSelectedInstrument()
    {
        // Called only after instrumentToSelect has been found, since it is dereferenced without a
        // check.
        RectTransform transform = instrumentToSelect.GetComponent<RectTransform>();

        var y = Content.rect.size.y;//Высоту панели прокрутки

        // The item's parent is the group's Content and that object's parent is the group, whose
        // local y is its offset within the scroll content.
        RectTransform parent = transform.parent.transform.parent as RectTransform;
        float parentY = parent.localPosition.y;

        //Координаты элемента относительно Content
        float posY = transform.anchoredPosition.y;

        float targetY = posY + parentY;
        // Maps the item's depth into a scrollbar value. For example, with content 1000 high, a
        // group at -300 and an item at -100, targetY is -400 and the value is 1 - 400/1000 = 0.6.
        Scrollbar.value = (1 - Mathf.Abs(targetY) / y);
    }

    /// <summary>
    /// Сбросить выбор инструмента в инвентаре
    /// </summary>
    public void ResetSelection()
    {
        // The null check covers calls made before any hint has been set.
        if (instrumentToSelect != null)
        {
            GameObject instrumentOutline = instrumentToSelect.transform.Find("InstrumentBack").gameObject;
            instrumentOutline.GetComponent<Image>().color = Colors.NoneColor;
            instrumentOutline.SetActive(false);

            GameObject instrumentItem = instrumentToSelect.transform.Find("InstrumentItem").gameObject;
            instrumentItem.GetComponent<Image>().color = Colors.NoneColor;
            // Puts the outline, background and header back to their default colours, which undoes
            // what SelectInstrument applied.
            instrumentItem.transform.Find("HeaderImage").gameObject.GetComponent<Image>().color = Colors.InstrumentHeaderColor;
        }
    }
}
