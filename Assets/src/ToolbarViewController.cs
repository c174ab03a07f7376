using Assets.Scripts.Data;
using ImageConvert;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс тулбара
/// </summary>
public class ToolbarViewController : MonoBehaviour
{
    /// <summary>
    /// Тулбар
    /// </summary>
    public GameObject Toolbar;

    /// <summary>
    /// Кнопка главного меню
    /// </summary>
    public Button MainMenuButton;

    /// <summary>
    /// Кнопка помощи
    /// </summary>
    public Button HelpButton;

    /// <summary>
    /// Кнопка инвентаря
    /// </summary>
    public Button InventoryButton;

    /// <summary>
    /// Задний фон инвентаря
    /// </summary>
    public Image InventoryBack;

    // Изображение на кнопке инвентаря
    private Image inventoryImage;

    /// <summary>
    /// Starts as open, so the first click of the inventory button takes the hide branch.
    /// </summary>
    private bool inventoryIsOpen = true;

    private void Awake()
    {
        // Cached but not read anywhere in this class.
        inventoryImage = InventoryButton.gameObject.GetComponent<Image>();
        MainMenuButton.onClick.AddListener(() =>
        {
            CommonManager.Instance.CommonUi.ShowMenu();
            // Returning to the menu re-enables the mode toggles, so the trainee can pick another
            // mode.
            DescriptionViewController.Instance.ModeSelecterViewController.SetInteractable(true);
        });
        HelpButton.onClick.AddListener(() =>
        {
            // Help is ignored while the result panel is shown.
            if (!SurgeryManager.Instance.IsResultPanelActive)
            {
                SurgeryManager.Instance.GetHelp();
            }
        });
        InventoryButton.onClick.AddListener(() =>
        {
            // The inventory button does nothing while the result panel is shown.
            if (!SurgeryManager.Instance.IsResultPanelActive)
            {
                // Passing false never starts the highlight coroutine, so this call has no effect.
                SelectInventoryButton(false);
                // The flag only tracks clicks on this button and calls to CloseInventory; if the
                // inventory is opened or closed elsewhere without CloseInventory, the next click
                // may do the opposite of what is on screen.
                if (!inventoryIsOpen)
                {
                    SurgeryManager.Instance.ShowInventory(SurgeryManager.Instance.CurrentScreen);
                    // Clears any suggested-instrument highlight carried over from the last time it
                    // was open.
                    InstrumentsViewController.Instance.ResetSelection();
                    inventoryIsOpen = true;
                }
                else
                {
                    SurgeryManager.Instance.HideInventory();
                    //блокирование кнопки помощи
                    CommonManager.Instance.SetHelpAccess(true);
                    // Hiding the inventory hands input back to manipulating instruments in the
                    // scene.
                    InstrumentsViewController.Instance.EnableManipulationMode();
                    inventoryIsOpen = false;
                }
            }
        });

        // The highlight background stays hidden until SelectInventoryButton(true) starts the
        // coroutine.
        InventoryBack.gameObject.SetActive(false);
        SelectInventoryButton(false);
    }

    private void OnEnable()
    {
        //регистрация контроллера
        CommonManager.Instance.SetToolbarController(this);
    }

    /// <summary>
    /// Показать тулбар
    /// </summary>
    public void Enable()
    {
        Toolbar.SetActive(true);
    }

    /// <summary>
    /// Скрыть тулбар
    /// </summary>
    public void Disable()
    {
        Toolbar.SetActive(false);
    }

    /// <summary>
    /// Закрытие инвентаря
    /// </summary>
    public void CloseInventory()
    {
        // Only resets the flag and does not hide anything; it lets the highlight coroutine keep
        // running and makes the next button click open the inventory.
        inventoryIsOpen = false;
    }

    /// <summary>
    /// Блокирование кнопок тулбара
    /// </summary>
    /// <param name="mode">Tru - разблокировать, False - заблокировать</param>
    public void SetLockButtonsOnToolbar(bool mode)
    {
        MainMenuButton.interactable = mode;
        HelpButton.interactable = mode;
        InventoryButton.interactable = mode;
    }

    /// <summary>
    /// Блокирование кнопки главного меню
    /// </summary>
    /// <param name="mode">Tru - разблокировать, False - заблокировать</param>
    public void SetLockMainMenuButton(bool mode)
    {
        MainMenuButton.interactable = mode;
    }

    /// <summary>
    /// Блокирование кнопки помощи
    /// </summary>
    /// <param name="mode">Tru - разблокировать, False - заблокировать</param>
    public void SetLockHelpButton(bool mode)
    {
        HelpButton.interactable = mode;
    }

    /// <summary>
    /// Блокирование кнопки инвентаря
    /// </summary>
    /// <param name="mode">Tru - разблокировать, False - заблокировать</param>
    public void SetLockInventoryButton(bool mode)
    {
        InventoryButton.interactable = mode;
    }

    /// <summary>
    /// Блокирование кнопки помощи
    /// </summary>
    /// <param name="mode">Tru - разблокировать, False - заблокировать</param>
    public void SetHelpButtonActive(bool mode)
    {
        HelpButton.interactable = mode;
    }

    /// <summary>
    /// Запустить корутину подсветки кнопки инвентаря
    /// </summary>
    /// <param name="mode">True - запустить, False - нет</param>
    public void SelectInventoryButton(bool mode)
    {
        // False does not stop a highlight already running; that coroutine ends itself only once
        // inventoryIsOpen is true.
        if (mode)
        {
            StartCoroutine(SelectInventoryButtonAsync());
        }
    }

    /// <summary>
    /// Корутина подсветки кнопки инвентаря
    /// </summary>
    /// <returns></returns>
    private IEnumerator SelectInventoryButtonAsync()
    {
        InventoryBack.gameObject.SetActive(true);

        Color startColor = new Color(0, 0, 0, 0);
        Color targetColor = Color.green;
        float t = 0;

        // Loops until inventoryIsOpen becomes true; each extra call starts another coroutine
        // writing the same color.
        while (true)
        {
            if (inventoryIsOpen)
            {
                InventoryBack.gameObject.SetActive(false);
                yield break;
            }
            //меняем цвет в соответствии с синус-функцией в течение жизни корутины
            InventoryBack.color = Color.Lerp(startColor, targetColor, Mathf.Sin(t * Mathf.PI * 2));
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
