using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер кнопки продолжения операции
/// </summary>
public class ContinueButtonViewController : MonoBehaviour
{
    /// <summary>
    /// Экземпляр класса
    /// </summary>
    private static ContinueButtonViewController instance;

    /// <summary>
    /// Кнопка продолжения
    /// </summary>
    public GameObject ContinueButton;

    /// <summary>
    /// Свойство получения экземпляра
    /// </summary>
    public static ContinueButtonViewController Instance { get => instance; }

    /// <summary>
    /// Установить активность кнопки
    /// </summary>
    public void SetActive(bool mode)
    {
        ContinueButton.SetActive(mode);
    }

    private void Awake()
    {
        // The last instance to wake wins; Instance is null until then.
        instance = this;
        ContinueButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The button only reloads the surgery screen; SetActive decides when it is visible.
            SurgeryManager.Instance.LoadSurgeryScreen();
        });
    }
}
