using System;
using System.Collections.Generic;
using CutChecker.Common;
using _2dPrimitives;

namespace CutChecker.Core
{
    #region User Interface

    /// <summary>
    /// Интерфейс работы с пользователем для общих деталей.
    /// </summary>
    public interface ICommonUI
    {
        /// <summary>
        /// Метод показа операции.
        /// </summary>
        void ShowSurgery();
        /// <summary>
        /// Метод показа меню.
        /// </summary>
        void ShowMenu();
    }

    /// <summary>
    /// Интерфейс работы с пользователем для меню.
    /// </summary>
    public interface IMenuUI
    {
        /// <summary>
        /// Перечень доступных операций.
        /// </summary>
        /// <param name="surgeryList">Список описаний опереаций.</param>
        void SetSurgeryList(IEnumerable<SurgeryDescription> surgeryList);
    }

    /// <summary>
    /// Интерфейс работы с пользователем для контроллера операции.
    /// </summary>
    public interface ISurgeryUI
    {
        /// <summary>
        /// Устанавилвает режим операции.
        /// </summary>
        /// <param name="mode">Режим работы.</param>
        void SetMode(SurgeryControllerMode mode);

        /// <summary>
        /// Подготавливает отображение манипуляции.
        /// </summary>
        /// <param name="background">Подстилающая графика.</param>
        /// <param name="type">Тип манипуляции.</param>
        void PrepareManipulation(Background background, ManipulationType type);
        /// <summary>
        /// Отображение текстового вопроса.
        /// </summary>
        /// <param name="textQuestion">Вопрос с ответами в текстовом формате.</param>
        void ShowTextQuestion(TextQuestion textQuestion);
        /// <summary>
        /// Отображение вопроса с ответов в графическом формате.
        /// </summary>
        /// <param name="imageQuestion">Вопрос с графическими ответами.</param>
        void ShowImageQuestion(ImageQuestion imageQuestion);

        /// <summary>
        /// Подсказка для манипуляции.
        /// </summary>
        /// <param name="instruments">Подходящие для манипуляции интсрументы.</param>
        /// <param name="lines">Линии, на которые указывает подсказка.</param>
        /// <param name="points">Точки, на которые указывает подсказка.</param>
        void PromptManipulation(
            ICollection<Instrument> instruments, 
            IEnumerable<Line> lines, 
            IEnumerable<Point> points);
        /// <summary>
        /// Подсказка для вопроса.
        /// </summary>
        /// <param name="rightAnswer">Правильный ответ.</param>
        void PromptQuestion(Option[] rightAnswer);
        /// <summary>
        /// Текстовая подсказка.
        /// </summary>
        /// <param name="textHelp">Текст подсказки.</param>
        void TextPrompt(string textHelp);

        /// <summary>
        /// Отображает анимацию.
        /// </summary>
        /// <param name="animation">Анимация.</param>
        void ShowAnimation(Animation animation);
        /// <summary>
        /// Выводит сообщение о неправильно выполненном действии.
        /// </summary>
        /// <param name="incorrectLine">Указатель на проблемную точку (при проведении линии).</param>
        void IncorrectAction(Line incorrectLine);
        /// <summary>
        /// Выводит сообщение о неправильно выполненном клике.
        /// </summary>
        /// <param name="incorrectClickPoint">Указатель на проблемную точку (при клике).</param>
        void IncorrectClick(Point incorrectClickPoint);

        /// <summary>
        /// Отображает окончательные результаты рабботы операции.
        /// </summary>
        /// <param name="executionResults">Результаты работы.</param>
        void ShowSurgeryCompleted(ExecutionResults executionResults);
        /// <summary>
        /// Выводит простое текстовое сообщение.
        /// </summary>
        /// <param name="text">Выводимый текст.</param>
        void ShowText(string text);
    }

    /// <summary>
    /// Тип манипуляции.
    /// </summary>
    public enum ManipulationType
    {
        /// <summary>
        /// Клик.
        /// </summary>
        Click = 0,
        /// <summary>
        /// Проведение линии.
        /// </summary>
        Line = 1,
    }

    #endregion

    #region Controller

    /// <summary>
    /// Режим работы контроллера операции.
    /// </summary>
    public enum SurgeryControllerMode
    {
        /// <summary>
        /// Проверка.
        /// </summary>
        Check = 0,
        /// <summary>
        /// Упражнение.
        /// </summary>
        Exercise = 1,
        /// <summary>
        /// Ознакомление.
        /// </summary>
        Introductory = 2,
    }

    /// <summary>
    /// Котроллер операции, обеспечивает взаимодействие с пользователем.
    /// </summary>
    public interface ISurgeryController
    {
        /// <summary>
        /// Режим операции.
        /// </summary>
        SurgeryControllerMode Mode { get; }

        /// <summary>
        /// Обработка однократного нажатия мыши.
        /// </summary>
        /// <param name="point">Точка, на которую нажали.</param>
        /// <param name="selectedInstrument">Выбранный инструмент.</param>
        void Clicked(Point point, Instrument selectedInstrument);
        /// <summary>
        /// Обработка однократного проведения линии.
        /// </summary>
        /// <param name="polygon">Проведенная линия.</param>
        /// <param name="selectedInstrument">Выбранный инструмент.</param>
        void LineDrawn(Polygon polygon, Instrument selectedInstrument);

        /// <summary>
        /// Обработка ответа.
        /// </summary>
        /// <param name="markedVariants">Выбранные варианты ответов.</param>
        void Answered(IEnumerable<Option> markedVariants);
        /// <summary>
        /// Запрошена подсказка.
        /// </summary>
        void GetHelp();
        /// <summary>
        /// Обработка факта использования инструментария.
        /// </summary>
        /// <param name="added">Новые инструменты.</param>
        /// <param name="removed">Удаленные инструменты.</param>
        void InventoryUsed(IEnumerable<Instrument> added, IEnumerable<Instrument> removed);
    }

    #region Supplementary contracts

    /// <summary>
    /// Обработчик однократного проведения линии.
    /// </summary>
    /// <param name="sender">Отправитель события.</param>
    /// <param name="polygon">Полилиния проведенная пользователем.</param>
    /// <param name="selectedInstrument">Выбранный инструмент.</param>
    public delegate void LineDrawnHandler(object sender, Polygon polygon, Instrument selectedInstrument);

    /// <summary>
    /// Обработчик ответа на вопрос.
    /// </summary>
    /// <param name="markedVariants">Выбранные варианты ответа.</param>
    public delegate void AnswerHandler(IEnumerable<Option> markedVariants);

    /// <summary>
    /// Обрабочик запроса помощи.
    /// </summary>
    public delegate void HelpNeededHandler();

    #endregion

    #endregion

    #region Logger

    /// <summary>
    /// Интерфейс для вывода отладочной информациий.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Указывает, нужно ли ввывести полную отладочную информацию.
        /// </summary>
        bool IsVerbose { get; }
        /// <summary>
        /// Информационное сообщение.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        void Debug(string message);
        /// <summary>
        /// Информационное сообщение форматированное.
        /// </summary>
        /// <param name="format">Формат.</param>
        /// <param name="args">Параметры формата.</param>
        void DebugFormat(string format, params object[] args);
        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        void Error(string message);
        /// <summary>
        /// Сообщение об исключении.
        /// </summary>
        /// <param name="message">Дополнительное сообщение.</param>
        /// <param name="exception">Исключение.</param>
        void Error(string message, Exception exception);
    }

    #endregion

}
