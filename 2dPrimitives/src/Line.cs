namespace _2dPrimitives
{
    /// <summary>
    /// Полилиния, часть полилинии или точка.
    /// </summary>
    public abstract class Line
    {
        /// <summary>
        /// Точка в полилинии в соответствии с позицией.
        /// </summary>
        public abstract Point this[ushort position]
        {
            // Valid positions run from 0 to Length inclusive.
            get;
        }

        /// <summary>
        /// Длина полилинии.
        /// </summary>
        public abstract ushort Length
        {
            // Length in whole units, rounded, which also sets how many positions the indexer
            // exposes.
            get;
        }

        /// <summary>
        /// Start point; subclasses may compute it from their segments instead of storing it.
        /// </summary>
        public virtual Point A { get; protected set; }

        /// <summary>
        /// Точки, через которые проходит (к которым приходит) полилиния.
        /// </summary>
        public virtual Point B { get; protected set; }

        public override string ToString()
        {
            return string.Format("{0} - {1}", A, B);
        }
    }
}
