using UnityEngine;

/// <summary>
/// Панель с блокировкой интерфейса приложения
/// </summary>
public class BlockPanel : MonoBehaviour
{
    #region Property

    private static BlockPanel instance;

    /// <summary>
    /// Текущий экземпляр
    /// </summary>
    public static BlockPanel Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    /// <summary>
    /// Панель
    /// </summary>
    public GameObject Panel;

    void Awake()
    {
        instance = this;
    }    

    /// <summary>
    /// Whenever this panel is enabled, any open quit dialog is hidden.
    /// </summary>
    void OnEnable()
    {
        QuitWindowController.Instance.SetActive(false);
    }

    /// <summary>
    /// Задать активность панели
    /// </summary>
    public void SetActive(bool mode)
    {
        Panel.SetActive(mode);
    }
}
