/*
 * Switches between layout objects and resizes the container they sit in. Awake records the
 * container's starting height and position and treats the first entry of Screens as current.
 * LoadScreen deactivates the current layout, activates the one whose index equals the enum value,
 * and gives Description the full height while other layouts get three quarters of it.
 */
using Assets.Scripts.Enums;
using UnityEngine;

/// <summary>
/// Загрузчик макетов
/// </summary>
public class ScreenLoader : MonoBehaviour
{
    #region LayOut models

    /// <summary>
    /// Ссылки на макеты для хирургии
    /// </summary>
    public GameObject[] Screens = new GameObject[4];
    /// <summary>
    /// Starts as Screens[0] from Awake; LoadScreen needs it set, so LoadScreen must not run before
    /// Awake.
    /// </summary>
    private GameObject currentScreen;

    #endregion

    /// <summary>
    /// Загрузить макет
    /// </summary>
    /// <param name="screen">Тип макета</param>
    public void LoadScreen(Screens screen)
    {
        currentScreen.SetActive(false);
        // The enum value is used directly as the array index, so the inspector order of Screens
        // must match the enum order.
        currentScreen = Screens[(int)screen];
        currentScreen.SetActive(true);

        if (screen == Assets.Scripts.Enums.Screens.Description)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, startHeight);
            rectTransform.localPosition = startPosition;
        }
        else
        {
            // For example, with startHeight 800 the height becomes 600 and the position rises by
            // (800 − 600) / 2 = 100; with a centred pivot this keeps the top edge where it was.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, startHeight * 0.75f);
            rectTransform.localPosition = startPosition + new Vector2(0, (startHeight - rectTransform.sizeDelta.y) / 2);
        }
    }

    #region Property

    private static ScreenLoader instance;

    /// <summary>
    /// Текущий экземпляр
    /// </summary>
    public static ScreenLoader Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    private ScreenLoader()
    {
    }

    private RectTransform rectTransform;
    private float startHeight;
    private Vector2 startPosition;

    void Awake()
    {
        instance = this;

        rectTransform = GetComponent<RectTransform>();
        // The baseline is taken once in Awake, so each resize starts from the original values and
        // does not build on earlier ones.
        startHeight = rectTransform.sizeDelta.y;
        startPosition = rectTransform.localPosition;

        currentScreen = Screens[0];
    }
}
