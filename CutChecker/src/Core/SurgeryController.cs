using System;
using System.Collections.Generic;
using System.Linq;
using CutChecker.Common;
using _2dPrimitives;

namespace CutChecker.Core
{
    /// <summary>
    /// Запускает и проверяет действия с пользователем.
    /// </summary>
    internal class SurgeryController : ISurgeryController, IDisposable
    {
        /// <summary>
        /// Содержит ссылки на методы обработки событий, вызываемых при взаимодействии с пользователем.
        /// </summary>
        private readonly ISurgeryUI _uiController;
        /// <summary>
        /// Содержит режим работы контроллера.
        /// </summary>
        private readonly SurgeryControllerMode _mode;
        /// <summary>
        /// Содержит логгер действий пользователя.
        /// </summary>
        private readonly ExecutionLog _executionLog;
        /// <summary>
        /// Указывает на то, нужно ли проигрывать анимации действий.
        /// </summary>
        private readonly bool _useAnimation;
        /// <summary>
        /// Служит для записи логов.
        /// </summary>
        private readonly ILogger _log;

        /// <summary>
        /// Содержит описание текущей операции.
        /// </summary>
        private Surgery _surgery;
        /// <summary>
        /// Последовательно перечисляет все операции операции.
        /// </summary>
        private ActionEnumeratior _enumerator;
        /// <summary>
        /// Содержит информацию о том, был ли сделан запрос подсказки.
        /// </summary>
        private bool _wasPromptRequested;
        /// <summary>
        /// Содержит информацию об использовании инструментария на данном этапе.
        /// </summary>
        private bool _wasInventoryAlreadyUsed;

        /// <summary>
        /// Инициализирует контроллер действий с пользователем.
        /// </summary>
        /// <param name="surgery">Описание операции, которую нужно показать</param>
        /// <param name="userInterface">Ссылки на обработчики внешних событий.</param>
        /// <param name="mode">Содержит режим работы контроллера.</param>
        /// <param name="useAnimation">Указывает на то, нужно ли проигрывать анимацию.</param>
        /// <param name="log">Служит для записи логов.</param>
        public SurgeryController(
                Surgery surgery,
                ISurgeryUI userInterface,
                SurgeryControllerMode mode,
                bool useAnimation, 
                ILogger log)
        {
            _surgery = surgery;
            _uiController = userInterface;
            _mode = mode;
            _useAnimation = useAnimation;
            _log = log;
            
            log.DebugFormat("New SurgeryController created with surgery '{0}'. Mode is '{1}'.", surgery, mode);
            // Передать необходимую информацию для создания UI
            _uiController.SetMode(_mode);
            
            // Инициализируем переменные контроллера
            _enumerator = new ActionEnumeratior(_surgery.Stages);
            // The enumerator is moved onto the first action at once, so Current is valid before
            // the first ShowContext. If Stages is empty, Current is read anyway.
            _enumerator.MoveNext();
            _executionLog = new ExecutionLog(_surgery, _mode);

            // The first inventory change after creation is logged as the initial tool selection.
            // See InventoryUsed.
            _wasInventoryAlreadyUsed = false;
        }

        /// <summary>
        /// Геттер свойства, содержащего режим открытого контроллера.
        /// </summary>
        public SurgeryControllerMode Mode { get { return _mode; } }

        /// <summary>
        /// Происходит, когда была пройдена последняя операция в операции.
        /// </summary>
        public event Action<ExecutionLog> SurgeryCompleted;
        
        /// <summary>
        /// Показывает текущий контекст операции: манипуляция или вопрос.
        /// </summary>
        public void ShowContext()
        {
            if (_log.IsVerbose)
                _log.Debug("Current action context has been requested.");
            
            // This must run once per step. It clears the help flag and stamps the start time that
            // the step's attempts are measured from.
            var currentAction = _enumerator.Current;
            // Сбрасываем состояние запроса помощи
            _wasPromptRequested = false;
            // Пишем время начала
            _executionLog.SetStart();
            // Втыкаем текущую операцию в UI
            if (currentAction.Type == ActionType.TextQuestion || currentAction.Type == ActionType.ImageQuestion)
            {
                var question = _enumerator.CurrentQuestion;
                switch (currentAction.Type)
                {
                    case ActionType.TextQuestion: _uiController.ShowTextQuestion((TextQuestion)question);
                        break;
                    case ActionType.ImageQuestion: _uiController.ShowImageQuestion((ImageQuestion)question);
                        break;
                }
                // Questions return early so that PrepareManipulation is never called for them.
                return;
            }
            var manipulation = _enumerator.CurrentManipulation;
            // This defaults to Click. Any action type not listed below is shown as a click.
            ManipulationType manipulationType = ManipulationType.Click;
            switch (manipulation.Type)
            {
                case ActionType.ClickPointAction:
                case ActionType.ClickAreaAction:
                    manipulationType = ManipulationType.Click;
                    break;
                case ActionType.DrawLineAction:
                case ActionType.DrawAreaAction:
                    manipulationType = ManipulationType.Line;
                    break;
            }
            _uiController.PrepareManipulation(manipulation.Background, manipulationType);
        }

        /// <summary>
        /// Принимает клик пользователя по холсту операции.
        /// </summary>
        /// <param name="point">Точка, на которую был сделан клик.</param>
        /// <param name="selectedInstrument">Выбранный инструмент.</param>
        public void Clicked(Point point, Instrument selectedInstrument)
        {
            if (_log.IsVerbose)
                _log.DebugFormat("Point click has been received. The instrument {0}.", selectedInstrument);
            
            var manipulation = _enumerator.CurrentManipulation;
            // Clicks are ignored outside manipulation steps, and so is a click that arrives after
            // the last step has passed.
            if (manipulation == null) return; // Возможна только манипуляция
            var currentAction = _enumerator.Current;
            if (currentAction.Type == ActionType.TextQuestion || currentAction.Type == ActionType.ImageQuestion) return;
            // Выбран ли нужный инструмент?
            bool isInstrumentTrue = manipulation.AcceptableInstruments.Contains(selectedInstrument);
            double acuracy = 0;
            // Если правильный, то проверяем действие
            if (isInstrumentTrue)
            {
                switch (manipulation.Type)
                {
                    case ActionType.DrawLineAction:
                    // A line action cannot be answered by a click. Reaching this case means the UI
                    // sent the wrong input kind for the prepared manipulation.
                    case ActionType.DrawAreaAction: throw new InvalidOperationException();
                    case ActionType.ClickPointAction:
                        acuracy = CheckClickPointAction(point);
                        break;
                    case ActionType.ClickAreaAction:
                        acuracy = CheckClickAreaAction(point);
                        break;
                }
                if (_log.IsVerbose && manipulation.Type != ActionType.ClickAreaAction)
                    _log.DebugFormat("Manipulation accurasy is {0:F4} threshold is {1}.", acuracy, manipulation.AccuracyThreshold);
            }
            else
                _log.Debug("The instrument is wrong.");
            // Условие успешного клика
            bool isClickSuccessfull = isInstrumentTrue && acuracy <= manipulation.AccuracyThreshold;
            // Запоминаем попытку
            ActionIdentifier identifier = new ActionIdentifier(currentAction.Id, manipulation.Type);
            Attempt attempt;
            // Area clicks are logged as a plain pass/fail, because their accuracy is only the 0 or
            // MaxValue marker. Point clicks keep the measured accuracy and the threshold.
            if (manipulation.Type == ActionType.ClickAreaAction)
                attempt = new Attempt(identifier, isClickSuccessfull, _wasPromptRequested, !isInstrumentTrue);
            else
                attempt = new Attempt(identifier, acuracy, manipulation.AccuracyThreshold, _wasPromptRequested, !isInstrumentTrue);
            // Every attempt is logged before any reaction, and this includes failed ones, so the
            // log counts all tries at a step.
            _executionLog.AddAttempt(attempt);
            if (isClickSuccessfull)
            {
                var animation = manipulation.Animation;
                if (_useAnimation && animation != null)
                {
                    // The animation is started before the move to the next step, so the next
                    // context is prepared while it plays.
                    _uiController.ShowAnimation(manipulation.Animation); 
                }
                _log.Debug("The manipulation counted.");
                // After a pass this may move to the next step and call ShowContext. That resets
                // the help flag and the start time. On the last step it raises SurgeryCompleted
                // instead.
                GetNextOperation();
            }
            else
            {
                _log.Debug("The manipulation rejected.");
                _uiController.IncorrectClick(point);
            }
        }

        /// <summary>
        /// Принимает проведенную линию.
        /// </summary>
        /// <param name="polygon">Проведеная линия.</param>
        /// <param name="selectedInstrument">Выбранный инструмент.</param>
        public void LineDrawn(Polygon polygon, Instrument selectedInstrument)
        {
            if (_log.IsVerbose)
                _log.DebugFormat("Drawn line has been received. The instrument {0}.", selectedInstrument);
            
            var manipulation = _enumerator.CurrentManipulation;
            if (manipulation == null) return; // Возможна только манипуляция
            var currentAction = _enumerator.Current;
            if (currentAction.Type == ActionType.TextQuestion || currentAction.Type == ActionType.ImageQuestion) return;
            // Выбран ли нужный инструмент?
            bool isInstrumentTrue = manipulation.AcceptableInstruments.Contains(selectedInstrument);
            // The first vertex is read before the instrument or the action type is checked. An
            // empty polygon therefore fails here even when the instrument is wrong, so callers
            // must always pass at least one point.
            var received = polygon[0];
            double acuracy = 0;
            // Если правильный, то проверяем действие
            if (isInstrumentTrue)
            {
                switch (manipulation.Type)
                {
                    case ActionType.ClickPointAction:
                    // A click action cannot be answered by a drawn line. This mirrors the guard in
                    // Clicked.
                    case ActionType.ClickAreaAction: throw new InvalidOperationException();
                    case ActionType.DrawLineAction:
                        acuracy = CheckDrawLineAction(polygon);
                        break;
                    case ActionType.DrawAreaAction:
                        acuracy = CheckDrawAreaAction(polygon);
                        break;
                }
                if (_log.IsVerbose)
                    _log.DebugFormat("Manipulation accurasy is {0:F4} threshold is {1}.", acuracy, manipulation.AccuracyThreshold);
            }
            else
                _log.Debug("The instrument is wrong.");
            // Условие успешного клика
            bool isClickSuccessfull = isInstrumentTrue && acuracy <= manipulation.AccuracyThreshold;
            // Запоминаем попытку
            Attempt attempt = new Attempt(new ActionIdentifier(currentAction.Id, manipulation.Type), acuracy, manipulation.AccuracyThreshold, _wasPromptRequested, !isInstrumentTrue);
            _executionLog.AddAttempt(attempt);
            if (isClickSuccessfull)
            {
                if (_useAnimation && manipulation.Animation != null)
                {
                    _uiController.ShowAnimation(manipulation.Animation);
                }
                _log.Debug("The manipulation counted.");
                GetNextOperation();
            }
            else
            {
                _log.Debug("The manipulation rejected.");
                _uiController.IncorrectAction(polygon);
            }
        }
        
        /// <summary>
        /// Принимает ответ выбранный пользователем.
        /// </summary>
        /// <param name="markedVariants">Выбранные варианты ответа.</param>
        public void Answered(IEnumerable<Option> markedVariants)
        {
            _log.Debug("Answer has been received.");
            
            var currentQuestion = _enumerator.CurrentQuestion;
            // An answer is ignored when the current step is not a question.
            if (currentQuestion == null) return; // Возможен только вопрос
            // Правильный ли ответ?
            bool isAnswerTrue;
            // A null selection is logged as a wrong answer rather than rejected.
            if (markedVariants != null)
            {
                var markedVariantsArray = markedVariants.ToArray();
                // The answer counts only if it has as many marks as the right answer and no right
                // option is missing. Example: right {A,B} and marked {A,B} passes. Marked {A,A}
                // fails because B is absent. Marked {A,B,C} fails on length. Except compares with
                // Option's own equality.
                isAnswerTrue = markedVariantsArray.Length == currentQuestion.RigthAnswer.Length &&
                               !currentQuestion.RigthAnswer.Except(markedVariantsArray).Any();
            }
            else
                isAnswerTrue = false;
            // Запоминаем попытку
            var attempt = new Attempt(
                new ActionIdentifier(currentQuestion.Id, currentQuestion.Type), 
                isAnswerTrue,
                _wasPromptRequested);
            _executionLog.AddAttempt(attempt);
            if (isAnswerTrue)
            {
                _log.Debug("The answer counted.");
                GetNextOperation();
            }
            else
            {
                _log.Debug("The answer rejected.");
                // No point or line goes with a wrong answer, so null is passed.
                _uiController.IncorrectAction(null);
            }
        }

        /// <summary>
        /// Принимает запрос подсказки.
        /// </summary>
        public void GetHelp()
        {
            _log.Debug("Help has been requested.");
            
            // В слепом режиме ничего не делать
            if (_mode == SurgeryControllerMode.Check) return;
            // Иначе исправляем состояние "был запрос"
            _wasPromptRequested = true;
            var manipulation = _enumerator.Current;
            // Text help is shown in both Exercise and Introductory modes. Only Introductory mode
            // reveals answers and targets.
            if (manipulation != null && !string.IsNullOrEmpty(manipulation.TextHelp))
                _uiController.TextPrompt(manipulation.TextHelp);

            // Only one of CurrentQuestion and CurrentManipulation is expected to be non-null for a
            // step, so only one prompt is shown.
            if (_mode == SurgeryControllerMode.Introductory)
            {
                var question = _enumerator.CurrentQuestion;
                if (question != null)
                    _uiController.PromptQuestion(question.RigthAnswer);

                var manipulationAction = _enumerator.CurrentManipulation;
                if (manipulationAction != null)
                {
                    IEnumerable<Line> lines;
                    IEnumerable<Point> points;
                    manipulationAction.GetTarget(out lines, out points);
                    _uiController.PromptManipulation(manipulationAction.AcceptableInstruments, lines, points);
                }
            }
        }

        /// <summary>
        /// Записывает использование инструментария.
        /// </summary>
        /// <param name="added">Добавленные инструменты.</param>
        /// <param name="removed">Удаленные инструменты.</param>
        public void InventoryUsed(IEnumerable<Instrument> added, IEnumerable<Instrument> removed)
        {
            // Если инструментарий трогался ранее, то просто записываем операции
            if (_wasInventoryAlreadyUsed)
                _executionLog.InventoryUsed(added, removed);
            else
                _executionLog.InstrumentsAddedFirstTime(added);
            // В любом случае флаг тронутого инструментария устанавливается в значение истины
            _wasInventoryAlreadyUsed = true;
        }

        /// <summary>
        /// Очищает занятые ресурсы.
        /// </summary>
        public void Dispose()
        {
            // Each field is nulled after disposal, so calling Dispose twice does nothing more. Any
            // other call after Dispose fails on the null enumerator.
            if (_enumerator != null)
            {
                _enumerator.Dispose();
                _enumerator = null;
            }
            if (_surgery != null)
            {
                _surgery.Dispose();
                _surgery = null;
            }   
        }
        
        /// <summary>
        /// Переходит к следующей операции.
        /// </summary>
        private void GetNextOperation()
        {
            // Если есть новый этап, то показываем его
            if (_enumerator.MoveNext())
            {
                ShowContext();
            }
            // Иначе отобразить сообщение об успешном окончании тренировки
            else
            {
                // The finish time is set before subscribers get the log, so the log they receive
                // is complete.
                _executionLog.SetFinish();
                _log.DebugFormat("The '{0}' surgery has been completed.", _surgery);
                // The event is checked for subscribers first. With none, completion is only
                // logged.
                if (SurgeryCompleted != null)
                    SurgeryCompleted(_executionLog);
            }
        }
        /// <summary>
        /// Проверяет правильность определенной манипуляции.
        /// </summary>
        private double CheckClickPointAction(Point receivedPoint)
        {
            // The nearest target point decides the result, so any one of several points can be
            // hit. An empty TargetPoints makes Min throw InvalidOperationException.
            return ((ClickPointAction)_enumerator.CurrentManipulation).TargetPoints.Min(
                point => ManipulationValidator.GetClickPrecision(point, receivedPoint));
        }
        /// <summary>
        /// Проверяет правильность проведения линии
        /// </summary>
        /// <param name="receivedLine">Полученная линия</param>
        private double CheckDrawLineAction(Polygon receivedLine)
        {
            DrawLineAction manipulation = (DrawLineAction)_enumerator.CurrentManipulation;
            var targets = manipulation.TargetLines;
            // Direction is checked only when the action demands it. The ratio sets how the
            // deviation is computed for this action.
            var isDirectionNeedVerify = manipulation.IsDirectionImportant;
            var lineCongruityRatio = manipulation.LineAccuracyRatio;

            // Accuracy is a deviation where lower is better, so the smallest value over all target
            // lines is kept. With deviations 0.3 and 0.8 and a threshold of 0.5, the line passes
            // through 0.3. An empty target collection makes Min throw InvalidOperationException.
            double result = targets.Min(rl => ManipulationValidator.GetCongruityLines(rl, receivedLine, lineCongruityRatio, isDirectionNeedVerify));
            return result;
        }
        /// <summary>
        /// Проверяет правильно ли определена область
        /// </summary>
        private double CheckClickAreaAction(Point receivedPoint)
        {
            bool isAnyAreaContainsPoint =
                ((ClickAreaAction) _enumerator.CurrentManipulation).TargetContours.Any(
                    rc => ManipulationValidator.IsPointIncluded(rc, receivedPoint));
            // A hit yields 0 and a miss yields double.MaxValue, so the caller's check "accuracy <=
            // threshold" works for any non-negative threshold. The value is not a distance, which
            // is why Clicked does not log it.
            if (isAnyAreaContainsPoint)
                return 0;
            else
                return double.MaxValue;

        }
        /// <summary>
        /// Проверяет правильность обводки области
        /// </summary>
        /// <param name="receivedLine">Полученная область</param>
        private double CheckDrawAreaAction(Polygon receivedLine)
        {
            DrawAreaAction manipulation = (DrawAreaAction)_enumerator.CurrentManipulation;
            var targets = manipulation.TargetContours;
            var lineCongruityRatio = manipulation.ContourAccuracyRatio;

            // No direction flag is passed here, so only line drawing can demand direction. The
            // smallest deviation over all contours is used, as for lines.
            double result = targets.Min(rc => ManipulationValidator.GetCongruityLines(rc, receivedLine, lineCongruityRatio));
            return result;
        }
    }
}
