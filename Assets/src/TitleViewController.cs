/*
 * Shows the title text and user name and controls the logout button's interactivity. It registers
 * with CommonManager on each enable; SetText(null) hides the title, and any other string shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleViewController : MonoBehaviour
{
    public GameObject Title;
    public Text Username;
    private Text text;
    [SerializeField]
    private Button logoutButton;

    private void OnEnable()
    {
        CommonManager.Instance.SetTitleViewController(this);
        // The title may be hidden at this point, so inactive children are searched too.
        text = Title.GetComponentInChildren<Text>(true);
    }

    public void SetText(string s)
    {
        if (s == null)
        {
            Title.SetActive(false);
            return;
        }
        Title.SetActive(true);
        // text is found in OnEnable, so this needs the component to have been enabled once.
        text.text = s;
    }

    public void SetUsername(string username)
    {
        Username.text = username;
    }

    public void SetLogoutButtonInteractable(bool isActive)
    {
        logoutButton.interactable = isActive;
    }
}
