/*
 * Groups the ordered actions of one stage of an operation under a name and a description. Actions
 * returns the list passed in rather than a copy, so a change through either reference is seen
 * through both.
 */
using System;
using System.Collections.Generic;

namespace CutChecker.Common
{
    public class Stage
    {
        private readonly List<Action> _actions;

        /// <summary>
        /// Название стадии.
        /// </summary>
        public string Name;

        /// <summary>
        /// Описание стадии.
        /// </summary>
        public string Description;

        public Stage(string name, string description, List<Action> actions)
        {
            Name = name;
            Description = description;
            _actions = actions;
        }

        /// <summary>
        /// Builds a stage with one action and no description.
        /// </summary>
        public Stage(string name, Action action)
            : this(name, null, new List<Action> { action })
        {
        }

        /// <summary>
        /// Действия стадии.
        /// </summary>
        public List<Action> Actions { get { return _actions; } }
    }
}
