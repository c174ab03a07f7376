using System;
using System.Linq;

namespace CutChecker.Common
{
    /// <summary>
    /// A question action; Options and RigthAnswer are shared by the derived question types.
    /// </summary>
    public abstract class Question : Action
    {
        public Question(string id, string text, string textHelp, Option[] options, Option[] rigthAswer, ActionType questionType)
            : base(id, textHelp, questionType)
        {
            Text = text;
            Options = options;
            RigthAnswer = rigthAswer;
        }

        /// <summary>
        /// Текст вопроса.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Предлагаемые варианты ответов.
        /// </summary>
        public Option[] Options { get; private set; }

        /// <summary>
        /// Правильные ответы на вопрос.
        /// </summary>
        public Option[] RigthAnswer { get; private set; }

        /// <summary>
        /// Метод проверки правильности ответа на вопрос.
        /// </summary>
        /// <param name="answer">Массив вариантов ответов пользователя.</param>
        /// <returns>Возвращает признак правильности ответа.</returns>
        public bool CheckAnswer(Option[] answer)
        {
            // An empty answer is always wrong, even when the right answer list is empty.
            if (answer == null || answer.Length == 0)
            {
                return false;
            }

            // The counts must match, so an answer with an extra option fails.
            if (RigthAnswer.Length != answer.Length)
            {
                return false;
            }

            // Uses reference equality of Option objects, as Option has no Equals override. A
            // repeated option can make a wrong answer pass.
            return !RigthAnswer.Except(answer).Any();
        }
    }

    public abstract class Option
    {
        protected Option()
        {
        }
    }
}
