/*
 * Handles the items of the drop-down menu. CustomDropDown calls DropdownValueChoise with the index
 * parsed from the clicked button's name; the index picks one of four fixed web pages, which opens
 * in the browser, and the menu panel is then closed.
 */
using UnityEngine;

/// <summary>
/// Информационный контроллер для UI в меню
/// </summary>
public class DropDownInfoScript : MonoBehaviour
{
    private static DropDownInfoScript instance;

    /// <summary>
    /// Awake assigns the instance; the public setter lets other code replace it.
    /// </summary>
    public static DropDownInfoScript Instance
    {
        get
        {
            return instance;
        }

        set
        {
            instance = value;
        }
    }

    private const string supportUrl = @"http://www.vendor.example/app-portal/personalAccount";
    private const string othersProductsUrl = @"http://www.vendor.example/app-portal/projects";
    private const string wwwEvviBex = @"http://university.example";
    private const string buyFullVersionUrl = "https://vendor.example/app-portal/2d_virtual?utm_source=buy_button";

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Indices 0 to 3 open support, other projects, the university site and the full-version
    /// purchase page; any other index opens nothing but still closes the panel.
    /// </summary>
    public void DropdownValueChoise(int _indexItem)
    {
        switch (_indexItem)
        {
            case 0:
                {
                    ShowURL(supportUrl);
                    break;
                }
            case 1:
                {
                    ShowURL(othersProductsUrl);
                    break;
                }
            case 2:
                {
                    ShowURL(wwwEvviBex);
                    break;
                }
            case 3:
                {
                    ShowURL(buyFullVersionUrl);
                    break;
                }
        }

        // Closing through EnablePanel also hides the blocker and resets CustomDropDown's toggle
        // flag.
        CustomDropDown.Instance.EnablePanel(false);
    }

    private void ShowURL(string url)
    {
        Application.OpenURL(url);
    }
}
