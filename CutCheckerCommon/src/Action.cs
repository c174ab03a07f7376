using System;

namespace CutChecker.Common
{
    /// <summary>
    /// Base of every step a trainee performs in a stage; the type tag lets callers switch on the
    /// kind of action without casting first.
    /// </summary>
    public abstract class Action
    {
        public Action(string id, string textHelp, ActionType type)
        {
            Id = id;
            Type = type;
            TextHelp = textHelp;
        }
        
        /// <summary>
        /// Идентификатор действия в рамках операции.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Текст с информацией о действии.
        /// </summary>
        public string TextHelp { get; private set; }

        /// <summary>
        /// Тип действия.
        /// </summary>
        public ActionType Type { get; private set; }
    }
}
