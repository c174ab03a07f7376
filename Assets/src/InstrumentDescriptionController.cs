using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows or hides the panel describing a single instrument.
/// </summary>
public class InstrumentDescriptionController : MonoBehaviour
{
    /// <summary>
    /// Гейм об-т описания
    /// </summary>
    public GameObject DescriptionGO;
    /// <summary>
    /// Изображение инструмента
    /// </summary>
    public Image Image;
    /// <summary>
    /// Заголовок описания
    /// </summary>
    public Text Header;
    /// <summary>
    /// Описание
    /// </summary>
    public Text Text;

    /// <summary>
    /// Установить описание
    /// </summary>
    /// <param name="image">Изображение инструмента</param>
    /// <param name="header">Заголовок описания</param>
    /// <param name="text">Описание</param>
    public void SetDescription(Sprite image, string header, string text)
    {
        // The panel is made visible before it is filled.
        DescriptionGO.SetActive(true);
        Image.sprite = image;
        // Throws on a null header.
        Header.text = header.ToUpper();
        Text.text = text;
    }

    /// <summary>
    /// Скрыть описание
    /// </summary>
    public void ClearDescription()
    {
        DescriptionGO.SetActive(false);
    }
}
