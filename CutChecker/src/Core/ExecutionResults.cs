using System;
using System.Collections.Generic;
using System.Linq;

using CutChecker.Common;
using System.Xml.Serialization;

namespace CutChecker.Core
{
    /// <summary>
    /// Содержит результаты проведения операции.
    /// </summary>
    public struct ExecutionResults
    {
        // Максимальное теоретически возможное отклонение выполненного сечения.
        private const double maxPossibleInaccuracy = 100000;

        /// <summary>
        /// A struct, so a copy carries the same references to the two instrument collections held
        /// in the log.
        /// </summary>
        private SurgeryIdentifier _surgeryIdentifier;
        private ushort _surgeryActionsNumber;
        private TimeSpan _executionTime;
        private ushort _actionsWithMistakes;
        private ushort _actionsWithPromptRequested;
        private ushort _accuratelyPerformedActions;
        private double _correctnessPercent;
        private ICollection<Instrument> _excessInstruments;
        private ICollection<Instrument> _forgottenInstruments;

        /// <summary>
        /// Создает новый экземпляр структуры ExecutionResults
        /// на основе переданного журнала проведения операции.
        /// </summary>
        /// <param name="executionLog">
        /// Журнал проведения операции.
        /// </param>
        internal ExecutionResults(ExecutionLog executionLog)
        {
            _surgeryIdentifier = executionLog.SurgeryIdentifier;
            _surgeryActionsNumber = executionLog.SurgeryActionsNumber;

            // If SetFinish was never called, Finish is default(DateTime) and the duration comes
            // out negative.
            _executionTime = executionLog.Finish - executionLog.Start;

            ushort currentActionsWithMistakes = 0;
            ushort currentActionsWithPromptRequested = 0;
            ushort currentAccuratelyPerformedActions = 0;

            double totalPercentageInaccuracy = 0;
            double totalDirectInaccuracy = 0;
            int numberOfActionsWithInaccuracy = 0;

            // Repeated attempts on one action count as a single action; grouping uses the id
            // string only, so different types that share an id are merged.
            foreach (var attempts in executionLog.AttemptsHistory.GroupBy(attempt => attempt.ActionId.Id))
            {
                bool wasPromptRequested = attempts.Any(attempt => attempt.WasPromptRequested);
                bool wereMistakes = attempts.Any(attempt => !attempt.WasSuccessful);

                // The categories are exclusive and checked in priority order: asking for a prompt
                // outweighs a mistake, so an action with both counts only as prompted.
                if (wasPromptRequested)
                {
                    currentActionsWithPromptRequested++;
                }
                else if (wereMistakes)
                {
                    currentActionsWithMistakes++;
                }
                else
                {
                    currentAccuratelyPerformedActions++;
                }

                // The group is treated as measured only if its first attempt carries a threshold;
                // later attempts are then assumed to carry Accuracy and Threshold too.
                if (attempts.First().Threshold.HasValue)
                {
                    foreach (var attempt in attempts)
                    {
                        double accuracy = attempt.Accuracy.Value;
                        double threshold = attempt.Threshold.Value;

                        // Caps a single attempt's deviation, so an accuracy of 250000 is counted
                        // as 100000.
                        double inaccuracy = accuracy > maxPossibleInaccuracy ? maxPossibleInaccuracy : accuracy;

                        // These sums and the count are built up but never stored in any field.
                        totalPercentageInaccuracy += inaccuracy / threshold;
                        totalDirectInaccuracy += inaccuracy;
                        numberOfActionsWithInaccuracy++;
                    }
                }
            }

            _actionsWithMistakes = currentActionsWithMistakes;
            _actionsWithPromptRequested = currentActionsWithPromptRequested;
            _accuratelyPerformedActions = currentAccuratelyPerformedActions;

            // With zero actions this divides by zero and gives NaN, or Infinity when the numerator
            // is nonzero; for example 7 of 8 gives 0.875.
            _correctnessPercent = (float)_accuratelyPerformedActions / _surgeryActionsNumber;

            _excessInstruments = executionLog.ExcessInstruments;
            _forgottenInstruments = executionLog.ForgottenInstruments;
        }

        /// <summary>
        /// Возвращает идентификатор операции, которая была пройдена.
        /// </summary>
        public SurgeryIdentifier SurgeryIdentifier
        {
            get { return _surgeryIdentifier; }
        }
        
        /// <summary>
        /// Возвращает общее количество действий в записи операции.
        /// </summary>
        public ushort SurgeryActionsNumber
        {
            get { return _surgeryActionsNumber; }
        }
        
        /// <summary>
        /// Возвращет продолжительность проведения операции.
        /// </summary>
        public TimeSpan ExecutionTime
        {
            get { return _executionTime; }
        }
        
        /// <summary>
        /// Возвращает количество манипуляций, выполненных с ошибкой.
        /// </summary>
        public ushort ActionsWithMistakes
        {
            get { return _actionsWithMistakes; }
        }
        
        /// <summary>
        /// Возвращает количество действий, запросивших совет.
        /// </summary>
        public ushort ActionsWithPromptRequested
        {
            get { return _actionsWithPromptRequested; }
        }
        
        /// <summary>
        /// Возвращает количество правильно выполненных манипуляций.
        /// </summary>
        public ushort AccuratelyPerformedActions
        {
            get { return _accuratelyPerformedActions; }
        }

        /// <summary>
        /// Возвращает степень выполнения операции.
        /// </summary>
        public float CorrectnessPercent
        {
            get { return (float)_correctnessPercent; }
        }

        /// <summary>
        /// Возвращает перечень инструментов, которые были лишними при проведении операции.
        /// </summary>
        public ICollection<Instrument> ExcessInstruments
        {
            get { return _excessInstruments; }
        }

        /// <summary>
        /// Возвращает перечень инструментов, которые были забыты выложить в поднос с инструментами.
        /// </summary>
        public ICollection<Instrument> ForgottenInstruments
        {
            get { return _forgottenInstruments; }
        }
    }
}
