using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс канваса с полосой загрузки
/// </summary>
public class LoadBarCanvasManager : MonoBehaviour
{
    /// <summary>
    /// Экземпляр класса
    /// </summary>
    private static LoadBarCanvasManager instance;

    /// <summary>
    /// Кнопка закрытия
    /// </summary>
    [SerializeField] private Button closeButton;

    /// <summary>
    /// Текст ошибки
    /// </summary>
    public Text ErrorText;

    /// <summary>
    /// Картинка ошибки
    /// </summary>
    public GameObject ErrorImage;

    /// <summary>
    /// Полоса загрузки
    /// </summary>
    public GameObject LoadBar;

    /// <summary>
    /// Текст ожидания
    /// </summary>
    public GameObject WaitText;

    /// <summary>
    /// Трансорм полосы
    /// </summary>
    private RectTransform progressTransform;

    /// <summary>
    /// Размер полосы
    /// </summary>
    private Vector2 barSize;

    /// <summary>
    /// Свойство получения экземпляра
    /// </summary>
    public static LoadBarCanvasManager Instance { get => instance; }

    /// <summary>
    /// Runs once: grabs the instance and resets the bar, the error and the close button.
    /// </summary>
    private void Awake()
    {
        instance = this;
        InitLoadBar();
    }

    /// <summary>
    /// Запуск корутины показа полосы загрузки
    /// </summary>
    public void StartCoroutineShowLoading()
    {
        StartCoroutine(ShowLoading());
    }

    /// <summary>
    /// Инициализация полосы загрузки
    /// </summary>
    public void InitLoadBar()
    {
        progressTransform = LoadBar.transform.Find("Progress").gameObject.GetComponent<RectTransform>();
        barSize = LoadBar.GetComponent<RectTransform>().rect.size;
        // The bar starts empty, at full height and zero width.
        progressTransform.sizeDelta = new Vector2(0, barSize.y);

        HideError();
        SetActiveLoadBar(false);
        closeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Скрыть/показать полосу загрузки
    /// </summary>
    /// <param name="isActive">скрыть - false, показать - true</param>
    public void SetActiveLoadBar(bool isActive)
    {
        LoadBar.SetActive(isActive);
    }

    /// <summary>
    /// Установить активность кнопки
    /// </summary>
    /// <param name="isActive">Активность</param>
    public void SetActiveCloseButton(bool isActive)
    {
        closeButton.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Установить полосу загрузки на определенное значение
    /// </summary>
    /// <param name="value">значение (0.0 - 1.0)</param>
    private void SetProgressValue(float value)
    {
        // Value is a fraction of the width captured at init; a resize of the bar later is not
        // seen.
        progressTransform.sizeDelta = new Vector2(value * barSize.x, barSize.y);
    }

    // Корутина показа полосы загрузки 
    private IEnumerator ShowLoading()
    {
        LoadBar.SetActive(true);
        int count = 0;
        float t = 1f;
        float progress = 0;
        while (count < 120)
        {
            // This fakes progress that slows down. After n frames t = 1.07^n, so it reaches about
            // 0.49 at 10 frames and about 0.9997 at 120, and never gets to 1.
            t *= 1.07f;
            progress = 1 - 1 / t;
            SetProgressValue(progress);
            count++;
            yield return new WaitForEndOfFrame();
        }
        // Stays alive until the Surgery canvas is shown; the bar is not hidden here.
        while (CanvasSwitcher.Instance.CurrentCanvas != CanvasType.Surgery)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Скрыть ошибку
    /// </summary>
    public void HideError()
    {
        ErrorImage.SetActive(false);
        // The error image is hidden and the text cleared together, so no stale error is left.
        ErrorText.text = string.Empty;
    }

    /// <summary>
    /// Скрыть/показать текст ожидания
    /// </summary>
    /// <param name="isActive">скрыть - false, показать - true</param>
    public void SetActiveWaitText(bool isActive)
    {
        WaitText.SetActive(isActive);
    }

    /// <summary>
    /// Отображение текста ошибки
    /// </summary>
    /// <param name="text">Текст ошибки</param>
    public void WriteError(string text)
    {
        ErrorImage.SetActive(true);
        ErrorText.text = text;
    }
}
