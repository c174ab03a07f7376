/*
 * Wraps an existing file path and opens a shared read stream only when asked for it. The stream is
 * held through a weak reference, so it is reopened if it was collected or closed. Dispose closes
 * whatever stream can still be reached.
 */
using System;
using System.IO;

namespace FSCommon
{
	public class File : IFile, IDisposable
	{
		private WeakReference _stream;
		private string _name;

		/// <summary>
		/// The path is checked only here, so a missing file fails at construction with
		/// FileNotFoundException.
		/// </summary>
		public File(string filePath)
		{
			if (System.IO.File.Exists(filePath))
			{
				Path = filePath;
			}
			else
			{
				throw new FileNotFoundException(filePath, filePath);
			}
		}

		public Stream Stream
		{
			get
			{
				// The target is read once into a strong reference, so a collection cannot take it
				// between the check and the return.
				var stream = _stream == null ? null : (FileStream) _stream.Target;
				// A collected or closed stream (CanRead is false after disposal) is replaced by a
				// new one, and FileShare.ReadWrite lets other processes keep the file open for
				// writing.
				if (stream == null || !stream.CanRead)
				{
					stream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					_stream = new WeakReference(stream, true);
				}
				return stream;
			}
		}

		public string Name { 
			get
			{
				// Worked out once from Path, so "dir/a.txt" gives "a.txt".
				if (_name == null)
				{
					_name = System.IO.Path.GetFileName(Path);
				}
				return _name;
			}
		}

		public string Path { get; private set; }

		public IDirectory ParentDirectory
		{
			get { throw new NotImplementedException(); }
		}

		public void Dispose()
		{
			if (_stream != null)
			{
				var stream = (FileStream)_stream.Target;
				if (stream != null)
				{
					stream.Dispose();
				}
				// Clearing the reference makes a second Dispose do nothing, and the next Stream
				// read opens a new stream.
				_stream = null;
			}
		}
	}
}
