using System;
using System.Collections;
using System.Collections.Generic;

using CutChecker.Common;

namespace CutChecker.Core
{
    /// <summary>
    /// Обеспечивает последовательный доступ к 
    /// перечню действий в процессе проведения операции.
    /// </summary>
    internal class ActionEnumeratior : IEnumerator<Common.Action>
    {
        /// <summary>
        /// The stage array is shared with the caller and is never copied.
        /// </summary>
        private Stage[] _stages;
        /// <summary>
        /// Both indexes start at -1 (see Reset), so the first MoveNext lands on the first action of
        /// the first non-empty stage.
        /// </summary>
        private int _currentStageIndex;
        private int _currentActionIndex;

        private Stage _currentStage;
        private Common.Action _currentAction;
        private Manipulation _currentManipulation;
        private Question _currentQuestion;

        /// <summary>
        /// Создает новый экземпляр документа обхода.
        /// </summary>
        public ActionEnumeratior(Stage[] stages)
        {
            if (stages == null)
            {
                throw new ArgumentNullException("stages");
            }

            _stages = stages;
            Reset();
        }

        /// <summary>
        /// Возвращает текущий элемент документа обхода (манипуляция).
        /// </summary>
        public Manipulation CurrentManipulation
        {
            get { return _currentManipulation; }
        }

        /// <summary>
        /// Возвращает текущий элемент документа обхода (вопрос).
        /// </summary>
        public Question CurrentQuestion
        {
            get { return _currentQuestion; }
        }

        #region Интерфейс IEnumerator<Action>

        /// <summary>
        /// Возвращает текущий элемент документа обхода.
        /// </summary>
        public Common.Action Current
        {
            get { return _currentAction; }
        }

        object IEnumerator.Current
        {
            get { return _currentAction; }
        }

        /// <summary>
        /// Освобождает занятые ресурсы.
        /// </summary>
        public void Dispose()
        {
            if (_stages != null)
            {
                _stages = null;
            }
        }

        /// <summary>
        /// Переводит указатель текущего элемента
        /// на следующий элемент.
        /// </summary>
        public bool MoveNext()
        {
            // Вычисляем необходимые индексы
            int nextActionIndex = _currentActionIndex + 1;
            // Пытаемся преобразовать
            if (_currentStage == null || nextActionIndex >= _currentStage.Actions.Count)
            {
                // Собственно, пытаемся
                do
                {
                    // Empty stages are skipped; for stages with 0, 2 and 1 actions, the sequence
                    // is stage 1 actions 0 and 1, then stage 2 action 0.
                    int nextStageIndex = _currentStageIndex + 1;
                    if (nextStageIndex < _stages.Length)
                    {
                        _currentStage = _stages[nextStageIndex];
                        _currentStageIndex = nextStageIndex;
                    }
                    else
                    {
                        // Если этапы кончились, то говорим, что больше нечего получать
                        return false;
                    }
                }
                // Если окажется, что этап пустой - переходим к следующему
                while (_currentStage.Actions.Count == 0);

                // Переходим к первому действию, т.к. текущий этап будет новым текущим
                _currentActionIndex = 0;
            }
            else
            {
                // Если все в порядке - подставляем следующий индекс в качестве текущего
                _currentActionIndex = nextActionIndex;
            }

            // Устанавливаем поля должным образом
            SetFields();
            // The stage and index are already in range here, so SetFields cannot index outside the
            // action list.
            return true;
        }

        /// <summary>
        /// Возвращает указатель в исходное положение.
        /// </summary>
        public void Reset()
        {
            // -1 means "before the first element"; Current stays null until MoveNext succeeds.
            _currentStageIndex = -1;
            _currentActionIndex = -1;
            _currentStage = null;
            _currentAction = null;
            _currentManipulation = null;
            _currentQuestion = null;
        }

        #endregion

        public bool MoveBack()
        {
            int prevousActionIndex = _currentActionIndex - 1;

            // When there is no current stage, or it is an empty one that MoveNext went past the
            // end into, this also moves to the stage before the current index; from the reset
            // state, index -2 is below zero and the method returns false.
            if (prevousActionIndex < 0 || _currentStage == null || _currentStage.Actions.Count == 0)
            {
                do
                {
                    int prevousStageIndex = _currentStageIndex - 1;
                    if (prevousStageIndex >= 0)
                    {
                        _currentStage = _stages[prevousStageIndex];
                        _currentStageIndex = prevousStageIndex;
                    }
                    else
                    {
                        // Если этапы кончились, то говорим, что больше нечего получать
                        return false;
                    }
                }
                // Если окажется, что этап пустой - переходим к предыдущему
                while (_currentStage.Actions.Count == 0);

                // Entering an earlier stage from its end positions on that stage's last action.
                _currentActionIndex = _currentStage.Actions.Count - 1;
            }
            else
            {
                // Если все в порядке - подставляем предыдущий индекс в качестве текущего
                _currentActionIndex = prevousActionIndex;
            }

            // Устанавливаем поля должным образом
            SetFields();
            return true;
        }

        /// <summary>
        /// Устанавливает действие и вопрос (если текущее действие
        /// не является манипуляцией).
        /// </summary>
        private void SetFields()
        {
            // An action that is neither a Manipulation nor a Question leaves both typed properties
            // null.
            _currentAction = _currentStage.Actions[_currentActionIndex];

            _currentManipulation = _currentAction as Manipulation;
            if (_currentManipulation == null)
            {
                _currentQuestion = _currentAction as Question;
            }
            else
            {
                _currentQuestion = null;
            }
        }
    }
}
