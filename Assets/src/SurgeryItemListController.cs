using Assets.Scripts.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер списка хирургических сценариев
/// </summary>
public class SurgeryItemListController : MonoBehaviour
{
    /// <summary>
    /// Префаб элемента списка
    /// </summary>
    public GameObject SurgeryItemPrefab;

    /// <summary>
    /// Фон выбранного элемента
    /// </summary>
    public Sprite ItemSelect;

    /// <summary>
    /// Фон невыбранного элемента
    /// </summary>
    public Sprite ItemUnselect;

    // Список элементов хирургических операций
    private List<string> items = new List<string>();

    // Список элементов
    private List<GameObject> surgeryButtonList = new List<GameObject>();

    // Номер выбранного элемента
    private int currentSurgeryNumber = -1;

    /// <summary>
    /// Устанновить элементы списка
    /// </summary>
    /// <param name="items">Список с названиями элементов</param>
    public void SetItems(List<string> items)
    {
        // Keeps the caller's list itself, not a copy.
        this.items = items;
        InitItems();
    }

    private void Awake()
    {
        //регистрация контроллера
        MenuManager.Instance.SetSurgeryListController(this);
    }

    // Очистка списка
    private void Clear()
    {
        foreach (var s in surgeryButtonList)
        {
            // Destroy is deferred to the end of the frame, so the old items stay on screen until
            // then.
            Destroy(s);
        }
        surgeryButtonList.Clear();
        currentSurgeryNumber = -1;
    }

    // Инициализация элементов
    private void InitItems()
    {
        Clear();
        Button b = null;
        foreach (var item in items)
        {
            GameObject itemGO = Instantiate(SurgeryItemPrefab);
            itemGO.transform.SetParent(transform, false);

            itemGO.GetComponent<Image>().sprite = ItemUnselect;

            Text t = itemGO.GetComponentInChildren<Text>();
            t.text = item;
            surgeryButtonList.Add(itemGO);
            itemGO.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Resets the previous item's sprite. Clear resets currentSurgeryNumber, so it
                // always points into the current list.
                if (currentSurgeryNumber >= 0)
                {
                    surgeryButtonList[currentSurgeryNumber].GetComponent<Image>().sprite = ItemUnselect;
                }

                // Looked up by object, not captured index, so this stays right after the list is
                // rebuilt.
                currentSurgeryNumber = surgeryButtonList.IndexOf(itemGO);

                if (currentSurgeryNumber >= 0)
                {
                    surgeryButtonList[currentSurgeryNumber].GetComponent<Image>().sprite = ItemSelect;
                    MenuManager.Instance.SetCurrentSurgery(currentSurgeryNumber);
                }
            });
            // IndexOf returns the first match, so with duplicate names only the first item is
            // auto-selected; its handler is the one invoked below.
            if (items.IndexOf(item) == 0)
            {
                b = itemGO.GetComponent<Button>();
            }
        }
        // An empty list leaves b null and selects nothing.
        if (b != null)
        {
            // Selects the first operation by default and reports it to MenuManager.
            b.onClick.Invoke();
        }
    }
}
