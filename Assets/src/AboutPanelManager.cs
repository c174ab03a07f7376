/*
 * Shows and hides the about panel. Start makes the switch button toggle this object's active state
 * and makes the link button open a fixed web address in the system browser, then hides the panel
 * so it starts closed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Панель "О приложении"
/// </summary>
public class AboutPanelManager : MonoBehaviour
{
    [SerializeField]
    private Button switchButton;

    [SerializeField]
    private Button link;

    void Start()
    {
        this.switchButton.onClick.AddListener(this.SwitchPanel);

        link.onClick.AddListener(() => Application.OpenURL(LINK_TO_DRAMEVIA));

        // The panel is hidden only after both listeners are added; if the switch button were a
        // child of this object, it would be hidden too and could not reopen the panel.
        this.gameObject.SetActive(false);
    }

    private void SwitchPanel()
    {
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    private const string LINK_TO_DRAMEVIA = "http://vendor.example/";
}
