/*
 * Message window with an OK button and an optional buy button. OK hides it and re-enables the
 * logout button and the mode selector, and buy calls DropdownValueChoise(3). Hiding also hides the
 * buy button, so it must be shown again after each SetActive(true).
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMessageWindowController : MonoBehaviour
{
    public Button OkButton;
    public Button BuyFullButton;
    public Text Text;
    private static TextMessageWindowController instance;

    public static TextMessageWindowController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        OkButton.onClick.AddListener(() =>
        {
            SetActive(false);
            CommonManager.Instance.TitleViewController.SetLogoutButtonInteractable(true);
            DescriptionViewController.Instance.ModeSelecterViewController.SetInteractable(true);
        });

        BuyFullButton.onClick.AddListener(() =>
        {
            DropDownInfoScript.Instance.DropdownValueChoise(3);
        });
        // Registers the listeners and hides the window once Start runs.
        SetActive(false);
    }

    public void SetText(string text)
    {
        Text.text = text;
    }

    public void BuyFullButtonSetActive(bool mode)
    {
        BuyFullButton.gameObject.SetActive(mode);
    }

    public void SetActive(bool mode)
    {
        gameObject.SetActive(mode);

        if (mode == false)
        {
            BuyFullButtonSetActive(false);
        }
    }
}
