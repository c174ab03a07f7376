using Assets.Scripts.Enums;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер для "Выйти"
/// </summary>
public class ApplicationCloseController : MonoBehaviour
{
    [SerializeField]
    private bool forClose;

    private readonly string messageForLogout = "Вы действительно хотите выйти из аккаунта?";
    private readonly string messageForClose = "Вы действительно хотите выйти?";

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(SetMode);
    }

    /// <summary>
    /// The session is closed on every quit, whichever button started it.
    /// </summary>
    void OnApplicationQuit()
    {
        CommonManager.Instance.CloseSession();
    }

    private void SetMode()
    {
        // The Yes button is shared between exit and logout, so its listeners are removed each time
        // before the one for this mode is added.
        QuitWindowController.Instance.SetActive(true);

        QuitWindowController.Instance.Yes.onClick.RemoveAllListeners();

        if (forClose)
        {
            QuitWindowController.Instance.Yes.onClick.AddListener(Application.Quit);

            QuitWindowController.Instance.Message.text = messageForClose;
        }
        else
        {
            // On logout the Description layout is loaded, the dialog closes, the sign-in screen shows
            // and the close text is put back for the next time the dialog opens.
            QuitWindowController.Instance.Yes.onClick.AddListener(() =>
            {
                ScreenLoader.Instance.LoadScreen(Screens.Description);
                QuitWindowController.Instance.SetActive(false);
                CanvasSwitcher.Instance.EnableAutorization();
                QuitWindowController.Instance.Message.text = messageForClose;
            });

            QuitWindowController.Instance.Message.text = messageForLogout;
        }
    }
}
