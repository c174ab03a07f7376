using System.Collections;
using UnityEngine;

/// <summary>
/// Контроллер для мерцания окна при ошибке
/// </summary>
public class ErrorBackgroundController : MonoBehaviour
{
    private static ErrorBackgroundController instance;

    /// <summary>
    /// Текущий экземпляр
    /// </summary>
    public static ErrorBackgroundController Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject ErrorBackground;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Запустить мерцание
    /// </summary>
    public void Enable()
    {
        StartCoroutine(Show());
    }

    /// <summary>
    /// Остановить мерцание
    /// </summary>
    public void Disable()
    {
        ErrorBackground.SetActive(false);
    }

    private IEnumerator Show()
    {
        ErrorBackground.SetActive(true);

        // The error background shows for one second, and each call starts its own coroutine.
        yield return new WaitForSeconds(1);

        ErrorBackground.SetActive(false);
    }
}
