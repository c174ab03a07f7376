/*
 * Wraps a file as an image whose content is read through a stream, and builds image-based question
 * options and questions on top of it. ImageQuestion hands its ImageOption arrays to Question, so
 * the base answer check works on the same objects that the typed properties expose.
 */
using System;
using FSCommon;
using System.IO;

namespace CutChecker.Common
{
    /// <summary>
    /// Файл с данными об операции.
    /// </summary>
    public class Image
    {
        private readonly IFile _imageFile;

        /// <summary>
        /// Throws ArgumentNullException for a null file, so an Image always holds a file.
        /// </summary>
        internal Image(IFile imageFile)
        {
            if (imageFile == null)
            {
                throw new ArgumentNullException("imageFile");
            }

            _imageFile = imageFile;
        }

        /// <summary>
        /// Lets subclasses share the underlying file of an existing image.
        /// </summary>
        protected Image(Image image)
        {
            _imageFile = image._imageFile;
        }

        public Stream ImageStream
        {
            get
            {
                if (_imageFile == null)
                {
                    return null;
                }
                else
                {
                    // Each read returns whatever IFile.Stream gives; whether that is a new stream
                    // is up to the file implementation.
                    return _imageFile.Stream;
                }
            }
        }

        protected string Path { get { return _imageFile.Path; } }
    }

    /// <summary>
    /// These properties hide the base members of the same name with their typed copies.
    /// </summary>
    public class ImageQuestion : Question
    {
        public ImageQuestion(string id, string text, string textHelp, ImageOption[] options, ImageOption[] rigthAnswer)
            : base(id, text, textHelp, options, rigthAnswer, ActionType.ImageQuestion)
        {
            Options = options;
            RigthAnswer = rigthAnswer;
        }

        public ImageOption[] Options { get; private set; }
        public ImageOption[] RigthAnswer { get; private set; }
    }

    public class ImageOption : Option
    {
        private readonly Image _image;

        internal ImageOption(Image image)
        {
            _image = image;    
        }

        public Image Image { get { return _image; } }
    }
}
