using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер панели описания сценария
/// </summary>
public class DescriptionViewController : MonoBehaviour
{
    /// <summary>
    /// Текст заголовка
    /// </summary>
    public Text Header;
    /// <summary>
    /// Текст описания
    /// </summary>
    public Text Text;
    /// <summary>
    /// Картинка
    /// </summary>
    public RawImage Image;
    /// <summary>
    /// Кнопка начала сценария
    /// </summary>
    public Button StartButton;

    /// <summary>
    /// Текст при недоступности операции при имеющемся типе доступа
    /// </summary>
    public GameObject UnavailableOperationText;

    /// <summary>
    /// Контроллер выбора режима
    /// </summary>
    public ModeSelecterViewController ModeSelecterViewController;

    /// <summary>
    /// Экземпляр класса
    /// </summary>
    private static DescriptionViewController instance;

    /// <summary>
    /// Свойство получения экземпляра
    /// </summary>
    public static DescriptionViewController Instance { get => instance; }

    /// <summary>
    /// Registration runs before the panel hides itself, so the manager holds a reference even while
    /// it is inactive.
    /// </summary>
    private void Awake()
    {
        //регистрация контроллера
        MenuManager.Instance.SetDescriptionController(this);

        instance = this;
        // Deactivating in Awake keeps the panel hidden until it is shown; each later activation
        // runs OnEnable.
        gameObject.SetActive(false);
        StartButton.onClick.AddListener(() =>
        {
            // int.MinValue means no operation is selected, and the click is then ignored.
            if (MenuManager.Instance.CurrentSurgeryIndex != int.MinValue)
            {
                // With a surgery already running, a confirmation window opens instead of starting
                // straight away.
                if (CommonManager.Instance.IsSurgeryInProgress)
                {
                    NewSurgeryWindowController.Instance.SetActive(true);
                }
                else
                {
                    MenuManager.Instance.StartNewSurgery();
                }
                // Sets only a flag that nothing in this class reads.
                ModeSelecterViewController.Init();
            }
        });
    }

    /// <summary>
    /// Each time it is shown, the panel resets the surgery screen: it clears the instrument
    /// description, the step hint and the timer, restores the default title and turns off the
    /// toolbar.
    /// </summary>
    private void OnEnable()
    {
        InstrumentsViewController.Instance.ClearDescription();
        //скрытие описания хирургического шага
        SurgeryManager.Instance.DisableTextHelp();
        //скрытие таймера
        ProgressBarController.Instance.SetActive(false);
        //заголовок окна по умолчанию
        CommonManager.Instance.SetTitle(Titles.Surgeries);
        //отключение тулбара
        CommonManager.Instance.EnableToolbar(false);
        MainPanelController.Instance.Enable();
    }

    /// <summary>
    /// Установить заголовок
    /// </summary>
    /// <param name="s">Заголовок</param>
    public void SetHeader(string s)
    {
        // Throws on a null header.
        Header.text = s.ToUpper();
    }

    /// <summary>
    /// Установить текст описания
    /// </summary>
    /// <param name="s">Текст описания</param>
    public void SetText(string s)
    {
        Text.text = s;
    }

    /// <summary>
    /// Установить картинку-превью
    /// </summary>
    /// <param name="texture">Текстура картинки-превью</param>
    public void SetPreviewImage(Texture2D texture)
    {
        // A null texture hides the image instead of showing the previous preview.
        if (texture != null)
        {
            Image.texture = texture;
            Image.enabled = true;
        }
        else
        {
            Image.enabled = false;
        }
    }

    public void SetStartButtonInteractable(bool isInteractable)
    {
        StartButton.interactable = isInteractable;
    }

    /// <summary>
    /// Установить картинку
    /// </summary>
    public void SetImage(Texture2D texture)
    {
        // Unlike SetPreviewImage, this does not change Image.enabled, so a hidden image stays
        // hidden.
        Image.texture = texture;
    }
}
