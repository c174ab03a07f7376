using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер группы инструментов
/// </summary>
public class InstrumentGroupController : MonoBehaviour
{
    /// <summary>
    /// Текст заголовка
    /// </summary>
    public Text Label;

    /// <summary>
    /// Шаблон инструмента
    /// </summary>
    public GameObject Template;

    /// <summary>
    /// Ссылка на панель с инструментами
    /// </summary>
    public Transform Content;

    // Компонент GridLayoutGroup
    private GridLayoutGroup gridLayoutGroup;

    //компонент RectTransform
    private RectTransform rectTransform;

    //Список инструментов в группе
    private List<GameObject> instruments;

    private void Awake()
    {
        instruments = new List<GameObject>();

        rectTransform = GetComponent<RectTransform>();
        gridLayoutGroup = GetComponentInChildren<GridLayoutGroup>();
    }

    /// <summary>
    /// Repeats the Awake lookups.
    /// </summary>
    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        gridLayoutGroup = GetComponentInChildren<GridLayoutGroup>();
    }

    /// <summary>
    /// Установить текст заголовка
    /// </summary>
    /// <param name="text">Текст заголовка</param>
    public void SetText(string text)
    {
        Label.text = text;
    }

    /// <summary>
    /// Добавить инструмент в группу
    /// </summary>
    /// <param name="item">Transform инструмента</param>
    public void AddItem(Transform item)
    {
        // Shows the template object each time an item is added.
        Template.SetActive(true);
        item.SetParent(Content, false);
        instruments.Add(item.gameObject);
    }

    // Регулирование размера
    public void Resize()
    {
        //трансформ Header(шаблон)
        Transform headerT = transform.Find("Header");
        //трансформ Panel(шаблон)
        Transform panelT = transform.Find("Panel");

        // The "Header" and "Panel" children must exist and be RectTransforms, or this throws.
        RectTransform headerRect = headerT as RectTransform;
        RectTransform panelRect = panelT as RectTransform;
        //размер хедера группы
        Vector2 headerSize = headerRect.sizeDelta;
        //размер панели группы
        Vector2 panelSize = panelRect.rect.size;
        //кол-во инструментов в строке
        // Each cell after the first also takes the spacing; a row holds at least one cell.
        int ins = Mathf.Max(1, (int)((panelSize.x + gridLayoutGroup.spacing.x) / (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x)));
        //кол-во строк в таблице
        int countRow = instruments.Count / ins;
        // Rounds up. For example 7 items with 3 per row give 3 rows.
        if (instruments.Count % ins != 0)
        {
            countRow++;
        }
        //высота панели
        float y = countRow * (gridLayoutGroup.cellSize.y) + (countRow - 1) * (gridLayoutGroup.spacing.y);
        //новый размер группы
        rectTransform.sizeDelta = new Vector2(headerSize.x, headerSize.y + y);
    }
}
