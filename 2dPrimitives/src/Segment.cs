namespace _2dPrimitives
{
    /// <summary>
    /// Полилиния, у которой первая и последняя точки - <see cref="A"/> и <see cref="B"/>.
    /// </summary>
    public abstract class Segment : Line
    {
        /// <summary>
        /// Only subclasses can create a Segment.
        /// </summary>
        protected Segment() { }
    }
}
