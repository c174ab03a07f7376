/*
 * Holds an action's id and type, given directly or copied from an Action, and formats them as the
 * id followed by the quoted type.
 */
using System;

namespace CutChecker.Common
{
    internal class ActionIdentifier
    {
        public ActionIdentifier(string id, ActionType type)
        {
            Id = id;
            Type = type;
        }

        public ActionIdentifier(Action action)
            : this(action.Id, action.Type)
        {
        }

        public string Id { get; private set; }

        public ActionType Type { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} '{1}'", Id, Type);
        }
    }
}
