/*
 * Records a user's attempts at the actions of one surgery, with start and finish times, and works
 * out which instruments were forgotten or not needed. Each Attempt notes one try at an action,
 * with its outcome, any prompt request and optional measured accuracy. ExecutionLog builds its
 * required and optional instrument sets from the surgery's stages when it is constructed. The
 * static Initialize must run first so that the hand instrument can be moved into the optional set.
 * Callers then add attempts in order and report added instruments, and ExecutionResults later
 * reads the collected data.
 */
using System;
using System.Collections.Generic;

using CutChecker.Common;
using System.Linq;

namespace CutChecker.Core
{
    /// <summary>
    /// One try at one action, stamped with the local time when it is created.
    /// </summary>
    internal class Attempt
    {
        private readonly DateTime _dateTime;

        public Attempt(ActionIdentifier actionId, bool wasSuccessful, bool wasPromptRequested)
        {
            _dateTime = DateTime.Now;

            ActionId = actionId;
            WasSuccessful = wasSuccessful;
            WasPromptRequested = wasPromptRequested;
        }
        
        public Attempt(ActionIdentifier actionId, bool wasSuccessful, bool wasPromptRequested, bool wasInstrumentWrong)
            : this(actionId, wasSuccessful, wasPromptRequested)
        {
            _dateTime = DateTime.Now;

            WasInstrumentWrong = wasInstrumentWrong;
        }

        /// <summary>
        /// Success means the deviation is at or below the threshold and the instrument was right,
        /// so lower accuracy values are better: accuracy 0.8 with threshold 1.0 succeeds, 1.2
        /// fails, and any value fails if wasInstrumentWrong is true.
        /// </summary>
        public Attempt(ActionIdentifier actionId, double accuracy, double threshold, bool wasPromptRequested, bool wasInstrumentWrong)
            : this(actionId, accuracy <= threshold && !wasInstrumentWrong, wasPromptRequested, wasInstrumentWrong)
        {
            Accuracy = accuracy;
            Threshold = threshold;
        }

        public ActionIdentifier ActionId { get; private set; }

        public bool WasSuccessful { get; private set; }

        public bool WasInstrumentWrong { get; private set; }

        public bool WasPromptRequested { get; private set; }

        /// <summary>
        /// Accuracy and Threshold stay null unless the measured constructor was used.
        /// ExecutionResults checks Threshold only on the first attempt for an action and then reads
        /// Accuracy.Value on every attempt for it.
        /// </summary>
        public double? Accuracy { get; private set; }

        public double? Threshold { get; private set; }

        public DateTime DateTime { get { return _dateTime; } }
    }

    internal class ExecutionLog
    {
        private const string handInstrumentId = "hand";
        /// <summary>
        /// Shared by every log; it holds whatever Initialize set.
        /// </summary>
        private static Instrument _hand;

        private readonly HashSet<Instrument> _requiredInstruments;
        private readonly HashSet<Instrument> _additionalInstruments;
        /// <summary>
        /// Keeps attempts in the order AddAttempt received them.
        /// </summary>
        private readonly LinkedList<Attempt> _attempts = new LinkedList<Attempt>(); 

        /// <summary>
        /// Both sets are replaced by InstrumentsAddedFirstTime, so a collection taken from the
        /// properties before that call is the old set.
        /// </summary>
        private HashSet<Instrument> _forgottenInstruments;
        private HashSet<Instrument> _excessInstruments;

        private bool _isStarted; 

        public ExecutionLog(SurgeryIdentifier surgeryIdentifier, Stage[] surgeryStages, SurgeryControllerMode mode)
        {
            SurgeryIdentifier = surgeryIdentifier; 
            Mode = mode;
            // Counts every action over all stages, questions as well as manipulations.
            SurgeryActionsNumber = (ushort)surgeryStages.SelectMany(stage => stage.Actions).Count();

            SetUsedInstruments(surgeryStages, out _requiredInstruments, out _additionalInstruments);

            // The hand is never required and is always allowed, even if it appears as a
            // manipulation's first instrument.
            _requiredInstruments.Remove(_hand);
            _additionalInstruments.Add(_hand);
            
            _excessInstruments = new HashSet<Instrument>();
            _forgottenInstruments = new HashSet<Instrument>();
        }

        public ExecutionLog(Surgery surgery, SurgeryControllerMode mode)
            : this(SurgeryIdentifier.ConvertFrom(surgery), surgery.Stages, mode)
        {
        }

        public SurgeryIdentifier SurgeryIdentifier { get; private set; }

        public SurgeryControllerMode Mode { get; private set; }

        public ushort SurgeryActionsNumber { get; private set; }

        public DateTime Start { get; private set; }

        public DateTime Finish { get; private set; }

        public ICollection<Attempt> AttemptsHistory { get { return _attempts; } }

        public ICollection<Instrument> ForgottenInstruments { get { return _forgottenInstruments; } }

        public ICollection<Instrument> ExcessInstruments { get { return _excessInstruments; } }

        public static void Initialize(IDictionary<string, Instrument> instruments)
        {
            // A missing "hand" key throws for a Dictionary, which stops initialization.
            _hand = instruments[handInstrumentId];
        }

        /// <summary>
        /// Устанавливает время начала операции.
        /// </summary>
        public void SetStart()
        {
            // Only the first call takes effect, so resuming later keeps the original start time.
            if (!_isStarted)
            {
                Start = DateTime.Now;
                _isStarted = true;
            }
        }

        /// <summary>
        /// Устанавливает время конца операции.
        /// </summary>
        public void SetFinish()
        {
            // Each call overwrites the finish time; ExecutionResults takes Finish minus Start.
            Finish = DateTime.Now;
        }

        /// <summary>
        /// Добавляет одну попытку выполнения действия.
        /// </summary>
        public void AddAttempt(Attempt attempt)
        {
            _attempts.AddLast(attempt);
        }

        /// <summary>
        /// Определяет забытые необходимые инструменты и лишние инструменты
        /// по первому набору добавленных инструментов.
        /// </summary>
        public void InstrumentsAddedFirstTime(IEnumerable<Instrument> addedInstruments)
        {
            // With required {scalpel, clamp} and added {scalpel, gauze}: forgotten is {clamp}, and
            // excess is {gauze} unless gauze is in the optional set.
            var forgotIinstruments = _requiredInstruments.Except(addedInstruments);
            _forgottenInstruments = new HashSet<Instrument>(forgotIinstruments);

            var excessIinstruments = addedInstruments.Except(_requiredInstruments).Except(_additionalInstruments);
            _excessInstruments = new HashSet<Instrument>(excessIinstruments);
        }

        /// <summary>
        /// Рассчитывает количество использованных инструментов,
        /// котрые не предусмотрены операцией.
        /// </summary>
        public void InventoryUsed(IEnumerable<Instrument> addedInstruments, IEnumerable<Instrument> removedInstruments)
        {
            // removedInstruments is checked only for overlap with addedInstruments.
            if (addedInstruments.Intersect(removedInstruments).Any())
            {
                throw new ArgumentException("Один и тот же инструмент не может быть добавлен и убран одновременно.");
            }

            // Excess instruments only accumulate; nothing here removes them.
            foreach (var instrument in addedInstruments.Except(_requiredInstruments).Except(_additionalInstruments))
            {
                _excessInstruments.Add(instrument);
            }
        }

        private static void SetUsedInstruments(Stage[] surgeryStages, out HashSet<Instrument> required, out HashSet<Instrument> additional)
        {
            ActionEnumeratior actionEnumerator = new ActionEnumeratior(surgeryStages);
            required = new HashSet<Instrument>();
            additional = new HashSet<Instrument>();

            while (actionEnumerator.MoveNext())
            {
                Manipulation manipulation = actionEnumerator.CurrentManipulation;

                if (manipulation != null)
                {
                    var instruments = manipulation.AcceptableInstruments;

                    // A manipulation with an empty AcceptableInstruments array throws here. The
                    // same instrument can be required for one manipulation and optional for
                    // another.
                    required.Add(instruments[0]);

                    // The other acceptable instruments are optional alternatives.
                    for (int i = 1; i < instruments.Length; i++)
                    {
                        additional.Add(instruments[i]);
                    }
                }
            }
        }
    }
}
