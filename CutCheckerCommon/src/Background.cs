/*
 * Describes what is drawn behind a manipulation: either an image, or the shared Empty instance of
 * type Blank, whose Image is null.
 */
namespace CutChecker.Common
{
    public class Background
    {
        private static readonly Background _emptyBackground;
        private readonly Image _image;

        static Background()
        {
            _emptyBackground = new Background();
        }

        /// <summary>
        /// Only code in this assembly can create an image background, and its type is fixed here.
        /// </summary>
        internal Background(Image image)
        {
            _image = image;

            Type = BackgroundType.Image;
        }

        private Background()
        {
            Type = BackgroundType.Blank;
        }

        /// <summary>
        /// Фон, представляющий собой ничего.
        /// </summary>
        public static Background Empty { get { return _emptyBackground; } }

        /// <summary>
        /// Картинка-фон.
        /// </summary>
        public Image Image { get { return _image; } }

        /// <summary>
        /// Тип фона.
        /// </summary>
        public BackgroundType Type { get; private set; }
    }

}
