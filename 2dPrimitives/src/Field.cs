/*
 * Holds a fixed width and height in ushort units, set once in the constructor and exposed
 * read-only.
 */
namespace _2dPrimitives
{
    public class Field
    {
        private readonly ushort _width;
        private readonly ushort _height;

        public Field(ushort width, ushort height)
        {
            _width = width;
            _height = height;
        }

        public ushort Width { get { return _width; } }

        public ushort Height { get { return _height; } }
    }
}
