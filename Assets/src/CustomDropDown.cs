/*
 * Drives a drop-down menu built from a panel of child buttons and a full-screen blocker. Clicking
 * this object's button or the blocker flips the trigger flag and shows or hides both together.
 * Each child button passes its own name, parsed as a number, to DropDownInfoScript, which then
 * closes the panel through EnablePanel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Выпадающее меню
/// </summary>
public class CustomDropDown : MonoBehaviour
{
    public GameObject PanelWithSupport;

    private Image panelImage;

    private Button button;

    private bool trigger;

    public Button Blocker;

    #region Property

    private static CustomDropDown instance;

    /// <summary>
    /// Текущий экземпляр
    /// </summary>
    public static CustomDropDown Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    void Awake()
    {
        instance = this;

        button = GetComponent<Button>();
        // Existing listeners are removed first, so only the toggle runs on click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(TriggerChange);

        var allButtons = PanelWithSupport.GetComponentsInChildren<Button>();

        for (int i = 0; i < allButtons.Length; i++)
        {
            // This variable is declared inside the loop, so each lambda captures its own button
            // rather than the last one.
            var button = allButtons[i];
            button.onClick.RemoveAllListeners();

            button.onClick.AddListener(() =>
            {
                // Child button names must be whole numbers; for example, a button named "2" sends
                // index 2. Any other name throws a FormatException when that button is clicked.
                DropDownInfoScript.Instance.DropdownValueChoise(int.Parse(button.name));
            });
        }

        // A click outside the menu lands on the blocker and closes it through the same toggle.
        Blocker.onClick.AddListener(TriggerChange);
        Blocker.gameObject.SetActive(false);

        PanelWithSupport.SetActive(false);

        panelImage = PanelWithSupport.GetComponent<Image>();
    }

    private void AnimationCoroutineOn()
    {
        StartCoroutine(AnimationDropDown());
    }

    private IEnumerator AnimationDropDown()
    {
        PanelWithSupport.SetActive(true);

        Color color = panelImage.color;

        for (float i = 0; i < 1; i += 0.1f)
        {
            color.a = i;
            yield return null;
        }

        yield return null;
    }

    private void TriggerChange()
    {
        trigger = !trigger;

        PanelWithSupport.SetActive(trigger);
        Blocker.gameObject.SetActive(trigger);
    }

    /// <summary>
    /// Включить, выключить панель
    /// </summary>
    public void EnablePanel(bool isEnable)
    {
        PanelWithSupport.SetActive(isEnable);
        Blocker.gameObject.SetActive(isEnable);

        // The flag is kept in step with the panel so the next TriggerChange flips from the real
        // state.
        this.trigger = isEnable;
    }
}
