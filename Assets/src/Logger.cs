using System;

/// <summary>
/// Логгер консоли
/// </summary>
public class Logger : CutChecker.Core.ILogger
{
    /// <summary>
    /// Вывести отладочное сообщение
    /// </summary>
    public void Debug(string message) => UnityEngine.Debug.Log(message);

    /// <summary>
    /// Вывести отладочное сообщение
    /// </summary>
    public void DebugFormat(string format, params object[] args) => UnityEngine.Debug.LogFormat(format, args);

    /// <summary>
    /// Вывести сообщение об ошибке
    /// </summary>
    public void Error(string message) => UnityEngine.Debug.LogError(message);

    /// <summary>
    /// Вывести сообщение об ошибке
    /// </summary>
    public void Error(string message, Exception exception) => this.Error(message + Environment.NewLine + exception);

    /// <summary>
    /// Включен ли режим Debug
    /// </summary>
    public bool IsVerbose { get; private set; }
}
