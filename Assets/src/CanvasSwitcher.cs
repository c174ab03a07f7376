using UnityEngine;

/// <summary>
/// Список канвасов приложения
/// </summary>
public enum CanvasType
{
    Autorization,
    Surgery,
    ApplicationQuit,
    None
}

/// <summary>
/// Переключатель канвасов
/// </summary>
public class CanvasSwitcher : MonoBehaviour
{
    public GameObject Surgery;

    private CanvasType currentCanvas;

    /// <summary>
    /// Текущий канвас
    /// </summary>
    public CanvasType CurrentCanvas
    {
        get
        {
            return currentCanvas;
        }
    }

    private static CanvasSwitcher instance;

    /// <summary>
    /// Текущий экземпляр
    /// </summary>
    public static CanvasSwitcher Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Включить возможность выбора операции
    /// </summary>
    public void EnableSurgery()
    {
        Surgery.SetActive(true);
        // currentCanvas is only a record of the state set here; it does not switch anything by
        // itself.
        currentCanvas = CanvasType.Surgery;
    }

    /// <summary>
    /// Включить авторизацию
    /// </summary>
    public void EnableAutorization()
    {
        // The sign-in state is shown by hiding the Surgery object.
        Surgery.SetActive(false);
        currentCanvas = CanvasType.Autorization;
    }

    /// <summary>
    /// Выключить все канвасы
    /// </summary>
    public void DisableAll()
    {
        Surgery.SetActive(false);
        currentCanvas = CanvasType.None;
    }
}
