/*
 * Defines an abstract root for the library's own exceptions, and DataException, which
 * AnimationHandler throws around the original cause when a frame file cannot be loaded.
 */
using System;

namespace CutChecker.Common
{
    public abstract class BasicException : Exception
    {
        public BasicException() { }

        public BasicException(string message) : base(message) { }

        public BasicException(string message, Exception innerException) : base(message, innerException) { }       
    }




    public class DataException : BasicException
    {
        public DataException() { }

        public DataException(string message) : base(message) { }

        public DataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
