/*
 * Runs the sign-in form. Awake wires Enter submission on both fields and the sign-in, sign-up and
 * forgotten-password buttons, and Update lets Tab move focus between the two fields. Signing in
 * copies the fields into Login and Password, locks the form, starts the load bar and calls
 * SignIn.SignInService.TrySignIn synchronously. On success the user name goes to CommonManager and
 * the menu opens; on failure ShowError runs. ShowError and OnEnable both unlock the form and empty
 * the stored credentials.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Менеджер по управлению авторизацией
/// </summary>
public class AutorizationManager : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Registration and password-recovery pages, opened in the system browser by ShowURL.
    /// </summary>
    private const string signUpURL = "https://www.vendor.example/app-portal/?form=modal-reg";
    private const string forgetPassURL = "https://www.vendor.example/app-portal/?form=modal-remember-pass";

    #endregion

    /// <summary>
    /// Является ли данная сборка тестовой
    /// </summary>
    public bool isTestHost;

    #region Links

    /// <summary>
    /// Поле для ввода логина
    /// </summary>
    public InputField LoginField;

    /// <summary>
    /// Поле для ввода пароля
    /// </summary>
    public InputField PasswordField;

    /// <summary>
    /// Кнопка входа
    /// </summary>
    public Button SignInButton;

    /// <summary>
    /// Кнопка регистрации
    /// </summary>
    public Button SighUpButton;

    /// <summary>
    /// Кнопка для смены пароля
    /// </summary>
    public Button ForgetPassButton;

    /// <summary>
    /// Кнопка запомнить меня
    /// </summary>
    public Toggle RememberMe;

    #endregion

    #region Properties

    /// <summary>
    /// Set in Awake; Instance is null until this object's Awake has run, so callers such as
    /// CommonUI need the form to be loaded first.
    /// </summary>
    private static AutorizationManager instance;

    /// <summary>
    /// Текущий экземпляр класса
    /// </summary>
    public static AutorizationManager Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    /// <summary>
    /// Hold the submitted credentials between SendData and the sign-in result; they are emptied on
    /// enable and after every ShowError.
    /// </summary>
    public string Login = string.Empty;

    public string Password = string.Empty;

    private EventSystem eventSystem;

    #region MonoBehaviour

    void Awake()
    {
        instance = this;

        // Clears any error left by an earlier attempt; LoadBarCanvasManager.Instance must already
        // exist here, or this line throws.
        LoadBarCanvasManager.Instance.HideError();

        // onEndEdit also fires when focus just leaves the field, so sign-in is triggered only if
        // Enter or keypad Enter is held at that moment and the password field is not empty.
        LoginField.onEndEdit.AddListener((a) =>
        {
            if (string.IsNullOrEmpty(PasswordField.text))
            {
                return;
            }

            if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
            {
                SignInButton.onClick.Invoke();
            }
        });

        // Mirror of the login handler: Enter in the password field signs in only when a login is
        // already typed.
        PasswordField.onEndEdit.AddListener((a) =>
        {
            if (string.IsNullOrEmpty(LoginField.text))
            {
                return;
            }

            if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
            {
                SignInButton.onClick.Invoke();
            }
        });

        // Enter handlers call onClick.Invoke, so keyboard submission also reaches SendData through
        // this listener.
        SignInButton.onClick.AddListener(() =>
        {
            SendData();
        });

        SighUpButton.onClick.AddListener(() =>
        {
            ShowURL(signUpURL);
        });

        ForgetPassButton.onClick.AddListener(() =>
        {
            ShowURL(forgetPassURL);
        });
    }

    void Start()
    {
        // The current EventSystem is captured in Start, after every Awake has run, and is used by
        // Update to move the selection.
        this.eventSystem = EventSystem.current;
    }

    void Update()
    {
        // Tab swaps focus in either direction between the two fields; if neither field is focused,
        // nothing happens.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (LoginField.isFocused)
            {
                this.eventSystem.SetSelectedGameObject(this.PasswordField.gameObject, new BaseEventData(this.eventSystem));
            }
            else if (PasswordField.isFocused)
            {
                this.eventSystem.SetSelectedGameObject(this.LoginField.gameObject, new BaseEventData(this.eventSystem));
            }
        }
    }

    /// <summary>
    /// Each time the form is shown, stored credentials are dropped, the load bar is hidden and
    /// every control is unlocked.
    /// </summary>
    void OnEnable()
    {
        Login = string.Empty;
        Password = string.Empty;

        LoadBarCanvasManager.Instance.SetActiveLoadBar(false);
        UnblockUI();
    }

    #endregion

    /// <summary>
    /// Блокировка интерфейса макета Инициализация
    /// </summary>
    public void BlockUI()
    {
        LoginField.interactable = false;
        PasswordField.interactable = false;
        SignInButton.interactable = false;
        SighUpButton.interactable = false;
        ForgetPassButton.interactable = false;
        RememberMe.interactable = false;
    }

    /// <summary>
    /// Разблокировка интерфейса макета Инициализация
    /// </summary>
    public void UnblockUI()
    {
        LoginField.interactable = true;
        PasswordField.interactable = true;
        SignInButton.interactable = true;
        SighUpButton.interactable = true;
        ForgetPassButton.interactable = true;
        RememberMe.interactable = true;
    }

    /// <summary>
    /// Отправить информацию о пользователе
    /// </summary>
    private void SendData()
    {
        // The new-surgery window is reset and the Continue button hidden before any sign-in
        // attempt is made.
        NewSurgeryWindowController.Instance.Init(false);
        ContinueButtonViewController.Instance.SetActive(false);

        LoadBarCanvasManager.Instance.HideError();

        Login = LoginField.text;
        Password = PasswordField.text;

        // The controls stay locked until ShowError or OnEnable unlocks them; the success path does
        // not unlock them.
        BlockUI();

        // The credentials go to the sign-in service while the load bar runs.
        LoadBarCanvasManager.Instance.StartCoroutineShowLoading();
        string userName;
        // TrySignIn returns the display name through the out parameter, which is used only when
        // the call returns true.
        if (SignIn.SignInService.TrySignIn(Login, Password, out userName))
        {
            CommonManager.Instance.SetUsernameUI(userName);
            CommonManager.Instance.ShowMenu();
        }
        else
        {
            // Every failed attempt is reported as a wrong login or password.
            ShowError(AutorizationError.LoginAndPass);
        }
    }

    /// <summary>
    /// Отменить авторизацию и показать ошибку
    /// </summary>
    public void ShowError(AutorizationError errorType)
    {
        // Stops the load bar and shows its close button for every error type.
        LoadBarCanvasManager.Instance.SetActiveLoadBar(false);
        LoadBarCanvasManager.Instance.SetActiveCloseButton(true);

        // None clears the message instead of writing one; a value with no case leaves the current
        // message unchanged.
        switch (errorType)
        {
            case AutorizationError.LoginAndPass:
                LoadBarCanvasManager.Instance.WriteError("Неверный логин или пароль");
                break;
            case AutorizationError.None:
                LoadBarCanvasManager.Instance.HideError();
                break;
            case AutorizationError.ConnectionTrouble:
                LoadBarCanvasManager.Instance.WriteError("Проблемы с интернет-соединением");
                break;
            case AutorizationError.OtherSession:
                LoadBarCanvasManager.Instance.WriteError("Обнаружена активная сессия");
                break;
        }

        UnblockUI();
        Login = string.Empty;
        Password = string.Empty;
    }

    /// <summary>
    /// Показать некорректность введенной информации
    /// </summary>
    public void ShowIncorrect()
    {
        // Only the field texts are emptied; the lock state and the stored credentials are left as
        // they are.
        LoginField.text = string.Empty;
        PasswordField.text = string.Empty;
    }

    /// <summary>
    /// Загрузить веб-страницу по ссылке
    /// </summary>
    /// <param name="url">Ссылка следующей страницы</param>
    private void ShowURL(string url)
    {
        Application.OpenURL(url);
    }
}
