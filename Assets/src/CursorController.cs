using UnityEngine;

/// <summary>
/// Контроллер для курсора
/// </summary>
public class CursorController
{
    private CursorController()
    {
    }

    private static CursorController instance = new CursorController();

    /// <summary>
    /// Текущий экземпляр
    /// </summary>
    public static CursorController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Задать новый курсор
    /// </summary>
    public void SetCursor(Texture2D texture)
    {
        // A custom texture is drawn in software; a null texture goes back to the system cursor
        // through Auto mode.
        CursorMode cursorMode = CursorMode.ForceSoftware;

        if (texture == null)
        {
            cursorMode = CursorMode.Auto;
        }

        Cursor.SetCursor(texture, Vector2.zero, cursorMode);
    }
}
