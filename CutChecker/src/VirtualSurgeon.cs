using System;
using System.Collections.Generic;
using System.Text;

using CutChecker.Common;

namespace CutChecker
{
    /// <summary>
    /// Управляет виртуальной операцией.
    /// </summary>
    public class VirtualSurgeon
    {
        #region Поля
        // Номер основной версии.
        private const int majorVersion = 0;

        // Номер вспомогательной версии.
        private const int minorVersion = 9;

        // Номер сборки (ревизии).
        private const int versionRevision = 3;

        // Интерфейс базовых функций пользовательского интерфейса.
        private readonly Core.ICommonUI _ui;

        // Интерфейс пользовательского интерфейса виртуальной операции.
        private readonly Core.ISurgeryUI _surgeryUI;

        // Интерфейс пользовательского интерфейса главного меню.
        private readonly Core.IMenuUI _menuUI;

        // Средство ведения журнала.
        private readonly Core.ILogger _log;

        // Поставщик учебного содержимого.
        private Core.LocalDataProvider _contentProvider;

        // Контроллер виртуальной операции.
        private Core.SurgeryController _currentSurgeryController;

        // Справочник инструментов.
        private InstrumentDirectory _instrumentDirectory;
        #endregion

        #region События
        /// <summary>
        /// Возникает после окончания процедуры инициализации ВОИС.
        /// </summary>
        public event System.Action InitializationCompleted;
        #endregion

        #region Конструктор
        /// <summary>
        /// Создает новый экземпляр виртуального хирурга.
        /// </summary>
        /// <param name="userInterface">
        /// Интерфейс базовых функций пользовательского интерфейса.
        /// </param>
        /// <param name="surgeryUI">
        /// Интерфейс пользовательского интерфейса виртуальной операции.
        /// </param>
        /// <param name="menuUI">
        /// Интерфейс пользовательского интерфейса главного меню.
        /// </param>
        /// <param name="logger">
        /// Средство ведения журнала.
        /// </param>
        public VirtualSurgeon(Core.ICommonUI userInterface, Core.ISurgeryUI surgeryUI,
            Core.IMenuUI menuUI, Core.ILogger logger)
        {
            _ui = userInterface;
            _surgeryUI = surgeryUI;
            _menuUI = menuUI;
            _log = logger;

            _log.Debug("VirtualSurgeon launched.");
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Возвращает описания всех инструментов.
        /// </summary>
        public ICollection<Instrument> Instruments
        {
            // Throws NullReferenceException until Initialize has loaded the instrument directory;
            // the collection is the live value view of the directory's dictionary.
            get { return _instrumentDirectory.Instruments.Values; }
        }

        /// <summary>
        /// Возвращает контроллер операции.
        /// </summary>
        public Core.ISurgeryController SurgeryController
        {
            // Set only while a surgery is running; cleared before a new surgery starts and when
            // the current one completes, so callers see null between surgeries.
            get; private set;
        }

        #endregion

        #region Методы
        /// <summary>
        /// Инициализирует виртуального хирурга на основе данных, 
        /// хранящихся в указанном каталоге.
        /// </summary>
        /// <param name="packagesFolder">
        /// Путь к каталогу с пакетами учебного содержимого.
        /// </param>
        public void Initialize(string packagesFolder)
        {
            // A new provider is built on every call, so calling Initialize again rereads the
            // folder and replaces the previous catalogue.
            _contentProvider = new Core.LocalDataProvider(_log);  // локальный источник учебного содержимого
            _contentProvider.Initialize(packagesFolder);
            _instrumentDirectory = _contentProvider.GetInstrumentsData();  // исходная информация для инициализации
            // The loader needs the instrument catalogue before any surgery package is read, so
            // this must precede every GetSurgeryData call.
            SurgeryLoader.Initialize(_instrumentDirectory.Instruments);
            Core.ExecutionLog.Initialize(_instrumentDirectory.Instruments);
            _log.Debug("Инструменты заданы.");

            SurgeryDescription[] surgeryOperations = _contentProvider.GetAvailableSurgeryOperations();
            // The menu is filled before it is shown, so ShowMenu never displays an empty or stale
            // list.
            _menuUI.SetSurgeryList(surgeryOperations);

            _log.Debug("Список операций сформирован.");

            _ui.ShowMenu();

            _log.Debug("VirtualSurgeon initialized.");

            // Raised last, after the menu is visible; handlers can rely on the provider and
            // instrument catalogue being ready.
            if (InitializationCompleted != null)
                InitializationCompleted();
        }

        /// <summary>
        /// Запускает операцию с указанным описанием.
        /// </summary>
        /// <param name="surgeryDescription">
        /// Описание операции, которую нужно запустить.
        /// </param>
        /// <param name="mode">
        /// Режим работы хирурга во время операции.
        /// </param>
        public void StartNewSurgery(SurgeryDescription surgeryDescription, Core.SurgeryControllerMode mode)
        {
            // The verbose check only avoids building the formatted message; the null check below
            // still runs for a null description.
            if (_log.IsVerbose)
            {
                _log.DebugFormat("Surgery '{0}' start has been requested under '{1}' mode.", surgeryDescription, mode);
            }

            if (surgeryDescription == null)
            {
                throw new ArgumentNullException("surgeryDescription");
            }

            // Cleared before disposing so that outside code never reaches a controller that is
            // being or has been disposed.
            SurgeryController = null;

            if (_currentSurgeryController != null)
            {
                // A surgery still in progress is abandoned here; its SurgeryCompleted handler
                // stays attached, but the reference is dropped.
                _currentSurgeryController.Dispose();
                _currentSurgeryController = null;
            }

            Surgery surgeryOperation;

            try 
            {
                // Only DataException is handled; an unknown description raises
                // ArgumentOutOfRangeException from the provider and leaves this method.
                surgeryOperation = _contentProvider.GetSurgeryData(surgeryDescription);
            }
            catch (DataException dataEx)
            {
                string msg = string.Format("Surgery loading failed. {0}", dataEx.Message);
                _log.Error(msg);
                _surgeryUI.ShowText(msg);
                // On failure both controller references stay null, so ContinueSurgery does nothing
                // until another surgery starts.
                return;
            }

            _currentSurgeryController = new Core.SurgeryController(surgeryOperation,
                    _surgeryUI, mode, true, _log);
            // Subscribed before the surgery is shown, so a completion raised during ShowContext
            // still reaches the handler.
            _currentSurgeryController.SurgeryCompleted += OnSurgeryCompleted;

            SurgeryController = _currentSurgeryController;
            // Shows the new surgery through the same path used to resume an interrupted one.
            ContinueSurgery();
            _log.DebugFormat("Surgery '{0}' has been started.", surgeryOperation);
        }

        /// <summary>
        /// Возобновляет прерванную ранее операцию.
        /// </summary>
        public void ContinueSurgery()
        {
            // Does nothing when no surgery is loaded or the last one has already completed.
            if (_currentSurgeryController != null)
            {
                _currentSurgeryController.ShowContext();
                _ui.ShowSurgery();
            }
        }

        /// <summary>
        /// Завершает работу виртуального хирурга.
        /// </summary>
        public void Close()
        {
            _log.Debug("VirtualSurgeon closed.");
        }

        // Обрабатывает завершение операции.
        private void OnSurgeryCompleted(Core.ExecutionLog executionLog)
        {
            // Controller references are released before the results are shown, so the UI cannot
            // resume a finished surgery.
            SurgeryController = null;
            _currentSurgeryController.Dispose();
            // Unsubscribed after Dispose; this order assumes Dispose does not raise
            // SurgeryCompleted again.
            _currentSurgeryController.SurgeryCompleted -= OnSurgeryCompleted;
            _currentSurgeryController = null;

            Core.ExecutionResults results = new Core.ExecutionResults(executionLog);

            if (_log.IsVerbose)
            {
                StringBuilder msg = new StringBuilder("Results:");
                msg.AppendLine();
                // The backslash escapes the colons required in a custom TimeSpan format string.
                msg.AppendFormat("Spent time {0:hh\\:mm\\:ss}", results.ExecutionTime);
                msg.AppendLine();
                msg.AppendFormat("Actions with mistakes {0}", results.ActionsWithMistakes);
                msg.AppendLine();
                msg.AppendFormat("Actions with prompt requested {0}", results.ActionsWithPromptRequested);
                msg.AppendLine();
                msg.AppendFormat("Accurately performed actions {0}", results.AccuratelyPerformedActions);
                msg.AppendLine();
                // The ratio is 0..1 and is scaled to percent here; for example 0.875 is logged as
                // 87.50.
                msg.AppendFormat("CorrectnessPercent {0:F2}", results.CorrectnessPercent * 100);
                msg.AppendLine();
                msg.AppendFormat("Forgotten instruments {0}", results.ForgottenInstruments.Count);
                msg.AppendLine();
                msg.AppendFormat("Excess instruments {0}", results.ExcessInstruments.Count);

                _log.Debug(msg.ToString());
            }

            _surgeryUI.ShowSurgeryCompleted(results);
        }
        #endregion
    }
}
