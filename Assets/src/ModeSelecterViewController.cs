using Assets.Scripts.Data;
using CutChecker.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер выбора режима
/// </summary>
public class ModeSelecterViewController : MonoBehaviour
{
    /// <summary>
    /// Упражнение
    /// </summary>
    public GameObject ExerciseGO;

    /// <summary>
    /// Проверка
    /// </summary>
    public GameObject CheckGO;

    /// <summary>
    /// Ознакомление
    /// </summary>
    public GameObject IntroductoryGO;

    /// <summary>
    /// Изображение выбора режима
    /// </summary>
    public Sprite SelectSprite;

    /// <summary>
    /// Изображение невыбора режима
    /// </summary>
    public Sprite UnselectSprite;

    // Компонент Toggle упражнения
    private Toggle exerciseToggle;

    // Компонент Toggle проверки
    private Toggle checkToggle;

    // Компонент Toggle ознакомления
    private Toggle introductoryToggle;

    // Компонент Image упражнения
    private Image exerciseImage;

    // Компонент Image проверки
    private Image checkImage;

    // Компонент Image ознакомления
    private Image introductoryImage;

    /// <summary>
    /// Текст с описанием режимов
    /// </summary>
    public Text ModeDescription;

    /// <summary>
    /// Remembers the last selected mode, so if no flag is set SetModes keeps the old mode.
    /// </summary>
    private SurgeryControllerMode currentMode;

    /// <summary>
    /// Признак инициализации режима
    /// </summary>
    private bool isInit;

    /// <summary>
    /// Описания режимов
    /// </summary>
    private Dictionary<SurgeryControllerMode, string> descriptions;

    private bool exercise;
    private bool check;
    private bool introductory;

    /// <summary>
    /// Установить режим тренинга
    /// </summary>
    private void SetModes()
    {
        // At most one flag is true. If several were true, the last one checked (introductory)
        // would win currentMode.
        if (exercise)
        {
            exerciseImage.sprite = SelectSprite;
            currentMode = SurgeryControllerMode.Exercise;
        }
        else
        {
            exerciseImage.sprite = UnselectSprite;
        }
        if (check)
        {
            checkImage.sprite = SelectSprite;
            currentMode = SurgeryControllerMode.Check;
        }
        else
        {
            checkImage.sprite = UnselectSprite;
        }
        if (introductory)
        {
            introductoryImage.sprite = SelectSprite;
            currentMode = SurgeryControllerMode.Introductory;
        }
        else
        {
            introductoryImage.sprite = UnselectSprite;
        }

        // If the mode has no description, s is null and the text is cleared.
        descriptions.TryGetValue(currentMode, out string s);
        ModeDescription.text = s;

        //передача в главное меню
        MenuManager.Instance.CheckedMode = currentMode;
    }

    /// <summary>
    /// Инициализацияй режимов
    /// </summary>
    public void Init()
    {
        isInit = true;
    }

    private void Awake()
    {
        descriptions = new Dictionary<SurgeryControllerMode, string>();
        descriptions.Add(SurgeryControllerMode.Check, "В проверочном режиме недоступны подсказки, используйте его, чтобы проверить свои знания.");
        descriptions.Add(SurgeryControllerMode.Exercise, "В обучающем режиме доступны текстовые подсказки по выполнению операции, используйте его в процессе изучения операции.");
        descriptions.Add(SurgeryControllerMode.Introductory, "В ознакомительном режиме доступны визуальные подсказки, которые позволят любому успешно пройти операцию. Используйте его для прохождения операции впервые.");
    }

    private void OnEnable()
    {
        exercise = false;
        check = false;
        introductory = false;
        // A mode outside these three leaves all flags false and every sprite unselected.
        switch (MenuManager.Instance.CurrentMode)
        {
            case SurgeryControllerMode.Check:
                check = true;
                break;
            case SurgeryControllerMode.Exercise:
                exercise = true;
                break;
            case SurgeryControllerMode.Introductory:
                introductory = true;
                break;
        }

        // These lookups run on every enable, not once in Awake.
        exerciseToggle = ExerciseGO.GetComponent<Toggle>();
        checkToggle = CheckGO.GetComponent<Toggle>();
        introductoryToggle = IntroductoryGO.GetComponent<Toggle>();
        exerciseImage = ExerciseGO.GetComponentInChildren<Image>();
        checkImage = CheckGO.GetComponentInChildren<Image>();
        introductoryImage = IntroductoryGO.GetComponentInChildren<Image>();

        SetModes();

        // The listeners of an earlier enable are removed first, so each toggle change runs
        // SetModes once. The toggle value is ignored, so turning a toggle off also selects its
        // mode.
        exerciseToggle.onValueChanged.RemoveAllListeners();
        checkToggle.onValueChanged.RemoveAllListeners();
        introductoryToggle.onValueChanged.RemoveAllListeners();
        exerciseToggle.onValueChanged.AddListener((bool a) =>
        {
            exercise = true;
            check = false;
            introductory = false;
            SetModes();
        });
        checkToggle.onValueChanged.AddListener((bool a) =>
        {
            exercise = false;
            check = true;
            introductory = false;
            SetModes();
        });
        introductoryToggle.onValueChanged.AddListener((bool a) =>
        {
            exercise = false;
            check = false;
            introductory = true;
            SetModes();
        });

        // Reaches itself through the description controller's field, which is assumed to point at
        // this same object.
        DescriptionViewController.Instance.ModeSelecterViewController.SetInteractable(true);
    }

    /// <summary>
    /// Установить состояние контроллера
    /// </summary>
    /// <param name="value">Доступность</param>
    public void SetInteractable(bool value)
    {
        // Throws if called before the first OnEnable, because the toggles are still null.
        exerciseToggle.interactable = value;
        checkToggle.interactable = value;
        introductoryToggle.interactable = value;
    }
}
