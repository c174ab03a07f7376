/*
 * Represents an operation ready for use: its field, its stages, and the data object it was
 * converted from, which Dispose releases. Dispose clears the reference after disposing it, so a
 * second call does nothing.
 */
using System;
using _2dPrimitives;

namespace CutChecker.Common
{
    public class Surgery : SurgeryIdentifier, IDisposable
    {
        public Surgery(string id, string name, string description, Field operatingField, Stage[] stages)
            : base(id, name, description)
        {
            OperatingField = operatingField;
            Stages = stages;
        }

        /// <summary>
        /// Поле для выполнения операции.
        /// </summary>
        public Field OperatingField { get; private set; }

        /// <summary>
        /// Стадии операции.
        /// </summary>
        public Stage[] Stages { get; private set; }

        /// <summary>
        /// Дополнительные данные об операции.
        /// </summary>
        internal IDisposable SurgeryData { private get; set; }

        public void Dispose()
        {
            // SurgeryData is set within the assembly, as in SurgeryData.Convert; a Surgery built
            // without it has nothing to release.
            if (SurgeryData != null)
            {
                SurgeryData.Dispose();
                SurgeryData = null;
            }
        }
    }
}
