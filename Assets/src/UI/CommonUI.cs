/*
 * Connects the VirtualSurgeon engine to the Unity scene through three adapter classes. CommonUI
 * builds a SurgeryUIController and a MenuUIController, then hands both, with a Logger, to a new
 * VirtualSurgeon. After InitUI the engine calls back into these adapters, which forward each
 * request to scene singletons such as SurgeryManager, MenuManager and ScreenLoader. Both
 * controllers register with those singletons in their constructors, so the singletons must exist
 * before CommonUI is created.
 */
namespace UI
{
    using System.Collections.Generic;
    using System.Linq;

    using _2dPrimitives;
    using CutChecker;
    using CutChecker.Common;
    using CutChecker.Core;
    using UnityEngine;

    /// <summary>
    /// Общий класс для приложения Unity3d
    /// </summary>
    public class CommonUI : ICommonUI
    {
        /// <summary>
        /// Виртуальный хирург
        /// </summary>
        public readonly VirtualSurgeon VirtualSurgeon;
        
        private readonly SurgeryUIController surgeryUiController;
        private readonly MenuUIController menuUiController;
        private readonly CutChecker.Core.ILogger logger;

        /// <summary>
        /// Operation packages are read from Resources/packages under Application.dataPath, which
        /// points to different folders in the editor and in a built player.
        /// </summary>
        private readonly string pathToOperations = Application.dataPath + "/Resources/packages";

        /// <summary>
        /// Set only by ShowMenu, from whether the engine still holds a surgery controller.
        /// </summary>
        private bool surgeryInProgress;

        /// <summary>
        /// Makes Close shut the engine and clear surgery data once per started surgery;
        /// StartNewSurgery resets it.
        /// </summary>
        private bool isClosed;

        public CommonUI()
        {
            // The adapters are created before VirtualSurgeon because its constructor takes them;
            // the surgery adapter receives the engine only later, in InitUI.
            surgeryUiController = new SurgeryUIController(this);
            menuUiController = new MenuUIController(this);

            logger = new global::Logger();
            VirtualSurgeon = new VirtualSurgeon(this, surgeryUiController, menuUiController, logger);

            isClosed = false;
        }

        /// <summary>
        /// Состояние хирургии - идет или нет
        /// </summary>
        public bool IsSurgeryInProgress
        {
            get
            {
                return this.surgeryInProgress;
            }
        }

        public void InitUI()
        {
            // Init runs first so that SetInstrumentsDictionary is subscribed to
            // InitializationCompleted before Initialize starts.
            this.surgeryUiController.Init(this.VirtualSurgeon);

            VirtualSurgeon.Initialize(pathToOperations);
        }

        public void ShowSurgery()
        {
            surgeryUiController.Show();
        }

        public void AutorizeIncorrect()
        {
            AutorizationManager.Instance.ShowIncorrect();
        }

        /// <summary>
        /// Отобразить экран меню с выбором хирургии
        /// </summary>
        public void ShowMenu()
        {
            // A surgery counts as in progress while the engine has a SurgeryController; only then
            // is the Continue button shown.
            this.surgeryInProgress = VirtualSurgeon.SurgeryController != null;
            this.menuUiController.SetContinueButtonVisible(this.surgeryInProgress);

            CanvasSwitcher.Instance.EnableSurgery();

            ScreenLoader.Instance.LoadScreen(Assets.Scripts.Enums.Screens.Description);

            SurgeryManager.Instance.HideResultsPanel();

            CommonManager.Instance.SetScrollViewMode(ScrollViewMode.Surgery);

            // Passing null makes CursorController restore the default system cursor with
            // CursorMode.Auto.
            CursorController.Instance.SetCursor(null);
        }

        /// <summary>
        /// Выход из хирургии
        /// </summary>
        public void Close()
        {
            // A repeated Close skips the engine and data cleanup, but every call still shuts
            // CommonManager down.
            if (!isClosed)
            {
                this.VirtualSurgeon.Close();

                isClosed = true;

                SurgeryManager.Instance.ClearData();
            }

            CommonManager.Instance.Shutdown();
        }

        internal void StartNewSurgery(SurgeryDescription description, SurgeryControllerMode mode)
        {
            isClosed = false;
            // Clearing InventoryIsInit makes the first question or manipulation of the new surgery
            // build and show the inventory again.
            SurgeryManager.Instance.InventoryIsInit = false;
            VirtualSurgeon.StartNewSurgery(description, mode);
        }
    }

    /// <summary>
    /// Контроллер для Unity UI
    /// </summary>
    public class MenuUIController : IMenuUI
    {
        private readonly CommonUI commonUi;
        /// <summary>
        /// Maps the menu's mode labels to engine modes; the labels are the keys the menu shows.
        /// </summary>
        private readonly Dictionary<string, SurgeryControllerMode> modeDictionary = new Dictionary<string, SurgeryControllerMode>();

        public MenuUIController(CommonUI commonUi)
        {
            this.commonUi = commonUi;

            this.modeDictionary.Clear();
            this.modeDictionary.Add("Контрольный", SurgeryControllerMode.Check);
            this.modeDictionary.Add("Обучающий", SurgeryControllerMode.Exercise);
            this.modeDictionary.Add("Ознакомительный", SurgeryControllerMode.Introductory);

            // Registers with MenuManager and passes the three mode labels as its selectable items.
            Assets.Scripts.Data.MenuManager.Instance.SetUIController(this);

            Assets.Scripts.Data.MenuManager.Instance.SetModeItems(this.modeDictionary.Keys);
        }

        /// <summary>
        /// Задать список операций
        /// </summary>
        public void SetSurgeryList(IEnumerable<SurgeryDescription> surgeryList)
        {
            Assets.Scripts.Data.MenuManager.Instance.SetSurgeryItemList(surgeryList);
        }

        public void SetContinueButtonVisible(bool visibility)
        {
            ContinueButtonViewController.Instance.SetActive(visibility);
        }

        /// <summary>
        /// Начать новую операцию
        /// </summary>
        /// <param name="surgery">Операция, которую надо начать</param>
        public void StartNewSurgery(SurgeryDescription surgery, SurgeryControllerMode mode)
        {
            // A null surgery is ignored, with no name stored and no toolbar lock.
            if (surgery == null)
            {
                return;
            }

            CommonManager.Instance.CurrentSurgeryName = surgery.Name;

            // The surgery name is stored and the toolbar locked before the engine starts the
            // surgery.
            CommonManager.Instance.SetToolbarLock(true);

            this.commonUi.StartNewSurgery(surgery, mode);
        }
    }

    /// <summary>
    /// Контроллер для Unity UI
    /// </summary>
    public class SurgeryUIController : ISurgeryUI
    {
        private const string modalWindowTitle = "2D Виртуальный хирург";

        private readonly CommonUI commonUi;
        private VirtualSurgeon virtualSurgeon;
        /// <summary>
        /// Stored by SetMode and read by Show when the surgery screen is displayed.
        /// </summary>
        private SurgeryControllerMode currentMode;

        private List<Instrument> instruments;

        public SurgeryUIController(CommonUI commonUi)
        {
            this.commonUi = commonUi;

            SurgeryManager.Instance.SetSurgeryUIController(this);
        }

        /// <summary>
        /// Reads the engine's current controller on every call; Init must have run first, because
        /// virtualSurgeon is null until then.
        /// </summary>
        public ISurgeryController CurrentSurgeryController
        {
            get
            {
                return virtualSurgeon.SurgeryController;
            }
        }

        /// <summary>
        /// Завершить работу
        /// </summary>
        public void ShowSurgeryCompleted(ExecutionResults executionResults)
        {
            // The instrument selections are cleared before the results mark the forgotten and excess
            // tiles, and the new-surgery window is reset after them.
            InstrumentsViewController.Instance.ResetAllSelections();

            SurgeryManager.Instance.ShowSurgeryEnded(executionResults);

            NewSurgeryWindowController.Instance.Init(false);
        }

        public void InventoryUsed(IEnumerable<Instrument> added, IEnumerable<Instrument> removed)
        {
            // Forwards the added and removed instruments to the active surgery controller, so a
            // surgery must be running.
            virtualSurgeon.SurgeryController.InventoryUsed(added, removed);
        }

        /// <summary>
        /// Задать список инструментов
        /// </summary>
        public void SetInstrumentsDictionary()
        {
            // A new list is built from the engine's instruments before it is handed to
            // SurgeryManager.
            instruments = new List<Instrument>(this.virtualSurgeon.Instruments);

            SurgeryManager.Instance.SetInstruments(instruments);
        }

        public void Init(VirtualSurgeon virtualSurgeon)
        {
            this.virtualSurgeon = virtualSurgeon;

            this.virtualSurgeon.InitializationCompleted += this.SetInstrumentsDictionary;
        }

        public void SetMode(SurgeryControllerMode mode)
        {
            this.currentMode = mode;
        }


        /// <summary>
        /// Показать тестовый вопрос с кнопками
        /// </summary>
        /// <param name="textQuestion">Текстовый вопрос с кнопками</param>
        public void ShowTextQuestion(TextQuestion textQuestion)
        {
            SurgeryManager.Instance.ShowTextQuestion(textQuestion);

            // The inventory is built and shown only while SurgeryManager reports InventoryIsInit
            // as false, on the Test layout for questions.
            if (!SurgeryManager.Instance.InventoryIsInit)
            {
                SurgeryManager.Instance.InitInventory();

                SurgeryManager.Instance.ShowInventory(Assets.Scripts.Enums.Screens.Test);
            }
        }

        /// <summary>
        /// Показать тестовый вопрос с картинками
        /// </summary>
        /// <param name="imageQuestion">Вопрос с картинками</param>
        public void ShowImageQuestion(ImageQuestion imageQuestion)
        {
            SurgeryManager.Instance.ShowImageQuestion(imageQuestion);

            if (!SurgeryManager.Instance.InventoryIsInit)
            {
                SurgeryManager.Instance.InitInventory();

                SurgeryManager.Instance.ShowInventory(Assets.Scripts.Enums.Screens.Test);
            }
        }

        /// <summary>
        /// Turns each polyline into one list of points: the start of every segment, then the end of
        /// the last one. For example, segments A→B and B→C give [A, B, C].
        /// </summary>
        private List<List<Vector2>> PromptLines(IEnumerable<Line> lines)
        {
            var storage = new List<List<Vector2>>();

            foreach (var item in lines)
            {
                // Each line is treated as a PolyLine, the only line shape this conversion reads
                // points from.
                var polyline = item as PolyLine;
                var listOfPoints = new List<Vector2>();

                foreach (var segment in polyline.Segments)
                {
                    listOfPoints.Add(new Vector2(segment.A.X, segment.A.Y));
                }

                listOfPoints.Add(new Vector2(polyline.Segments.Last().B.X, polyline.Segments.Last().B.Y));

                storage.Add(listOfPoints);
            }

            return storage;
        }

        /// <summary>
        /// Each point becomes its own one-element list, so points share the nested format used for
        /// lines.
        /// </summary>
        private List<List<Vector2>> PromptPoints(IEnumerable<Point> points)
        {
            var storage = new List<List<Vector2>>();

            foreach (var item in points)
            {                                
                var listOfPoints = new List<Vector2>();

                listOfPoints.Add(new Vector2(item.X, item.Y));

                storage.Add(listOfPoints);
            }

            return storage;
        }

        /// <summary>
        /// Выделить действие на визуалвной схеме для того, чтобы пользователь произвел это действие
        /// </summary>
        public void PromptManipulation(
            ICollection<Instrument> instruments,
            IEnumerable<Line> lines,
            IEnumerable<Point> points)
        {
            List<List<Vector2>> data = null;

            // When lines is null the points are converted, and when points is null the lines are
            // converted.
            if (lines == null)
            {
                data = PromptPoints(points);
            }

            if (points == null)
            {
                data = PromptLines(lines);
            }            

            SurgeryManager.Instance.PromptManipulation(data, instruments);
        }

        /// <summary>
        /// Подсказать ответ на вопрос
        /// </summary>
        public void PromptQuestion(Option[] rightAnswer)
        {
            SurgeryManager.Instance.PromptQuestion(rightAnswer);
        }

        /// <summary>
        /// Подготовить контроллеры для операции
        /// </summary>
        /// <param name="background">Картинка подложки</param>
        /// <param name="type">Тип операции</param>
        public void PrepareManipulation(Background background, ManipulationType type)
        {
            // The manipulation type is prepared before the Manipulation layout loads and the
            // scroll view switches to instruments.
            SurgeryManager.Instance.PrepareManipulation(type);

            ScreenLoader.Instance.LoadScreen(Assets.Scripts.Enums.Screens.Manipulation);

            CommonManager.Instance.SetScrollViewMode(ScrollViewMode.Instrument);

            // The background image is optional; when it is null the current one is left as it is.
            if (background != null)
            {
                SurgeryManager.Instance.SetBackgroundImage(background.Image);
            }          

            if (!SurgeryManager.Instance.InventoryIsInit)
            {
                SurgeryManager.Instance.InitInventory();

                SurgeryManager.Instance.ShowInventory(Assets.Scripts.Enums.Screens.Manipulation);
            }

            // The instruments panel is shown on every manipulation, after the inventory check.
            SurgeryManager.Instance.ShowInstrumentsPanel();
        }

        /// <summary>
        /// Неверное действие пользователя на схеме
        /// </summary>
        /// <param name="incorrectClickPoint">Точка неверного действия пользователя</param>
        public void IncorrectClick(Point incorrectClickPoint)
        {
            List<Point> points = new List<Point>();

            // The single wrong point is wrapped in a list so it can reuse PromptPoints' nested
            // format.
            points.Add(incorrectClickPoint);

            List<List<Vector2>> data = PromptPoints(points);

            SurgeryManager.Instance.ShowIncorrect(data);
            // Flashes the error background, which ErrorBackgroundController shows for one second.
            ErrorBackgroundController.Instance.Enable();
        }

        /// <summary>
        /// Задать подсказку для пользователя
        /// </summary>
        /// <param name="textHelp">Текст подсказки</param>
        public void TextPrompt(string textHelp)
        {
            SurgeryManager.Instance.TextPrompt(textHelp);
        }

        /// <summary>
        /// Показать анимацию
        /// </summary>
        public void ShowAnimation(CutChecker.Common.Animation animation)
        {
            SurgeryManager.Instance.ShowAnimation(animation);
        }

        /// <summary>
        /// Неверное действие пользователя использовании контроллеров для его выполнения
        /// </summary>
        public void IncorrectAction(Line incorrectLine)
        {
            // A null line marks an error on a question, which gets no flash; a wrong manipulation
            // shows its error and also flashes the background.
            if (incorrectLine == null)
            {
                SurgeryManager.Instance.ShowQuestionError();
            }
            else
            {
                SurgeryManager.Instance.ShowManipulationError();
                ErrorBackgroundController.Instance.Enable();
            }
        }

        public void ShowText(string text)
        {
            TextMessageWindowController.Instance.SetText(text);
            TextMessageWindowController.Instance.SetActive(true);
            // Text messages always open with the buy-full-version button visible.
            TextMessageWindowController.Instance.BuyFullButtonSetActive(true);
        }

        //Перехват из CommonUI для показа хирургии
        internal void Show()
        {
            // Uses the mode from the most recent SetMode call; before any call it is the enum's
            // default value.
            SurgeryManager.Instance.Show(this.currentMode);
        }
    }
}
