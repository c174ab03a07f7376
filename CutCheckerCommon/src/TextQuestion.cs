using System;

namespace CutChecker.Common {
    /// <summary>
    /// Представляет вопрос на текстовый ответ.
    /// </summary>
    public class TextQuestion : Question {
        public TextQuestion(string id, string text, string textHelp, TextOption[] options, TextOption[] rigthAnswer)
            : base(id, text, textHelp, options, rigthAnswer, ActionType.TextQuestion) {
            Options = options;
            RigthAnswer = rigthAnswer;
        }

        /// <summary>
        /// Возвращает все варианты ответов.
        /// </summary>
        public TextOption[] Options { get; private set; }
        /// <summary>
        /// Возвращает правильные ответы.
        /// </summary>
        public TextOption[] RigthAnswer { get; private set; }
    }

    /// <summary>
    /// Представляет вариант ответа в виде текста.
    /// </summary>
    public class TextOption : Option {
        /// <summary>
        /// Инициализирует новый экземпляр класса 
        /// <see cref="TextOption"/> c указанным текстом.
        /// </summary>
        /// <param name="text">Текст ответа.</param>
        public TextOption(String text) {
            // The text is stored as given; null or empty text is not rejected here.
            Text = text;
        }

        /// <summary>
        /// Возвращает текст ответа.
        /// </summary>
        public String Text { get; private set; }
    }
}
