/*
 * Collects Unity log messages while enabled and draws them in a 100-pixel-high text area across
 * the top of the screen, newest first.
 */
using UnityEngine;

/// <summary>
/// Дебаг консоль
/// </summary>
public class DebugWriter : MonoBehaviour
{
    /// <summary>
    /// Static, so all instances share the text, and it survives while a writer is disabled.
    /// </summary>
    static string log = string.Empty;
    string output;
    string stack;

    /// <summary>
    /// Вывести сообщения консоли
    /// </summary>
    void OnGUI()
    {
        GUI.TextArea(new Rect(0, 0, Screen.width, 100), log);
    }

    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }

    void Log(string logStr, string stackTrace, LogType type)
    {
        output = logStr;
        stack = stackTrace;
        // Each message is put in front, so for the messages "a" then "b" the text reads "b", then
        // "a".
        log = output + "\n" + log;
    }
}
