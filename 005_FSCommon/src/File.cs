using System;
using System.IO;

namespace FSCommon
{
	/// <summary>
	/// Wraps one existing file path; the path is checked once, at construction, and never again.
	/// </summary>
	public class File : IFile, IDisposable
	{
		private WeakReference _stream;
		private string _name;

		public File(string filePath)
		{
			if (System.IO.File.Exists(filePath))
			{
				Path = filePath;
			}
			else
			{
				throw new DirectoryNotFoundException(filePath);
			}
		}

		public Stream Stream
		{
			get
			{
				if (_stream == null || !_stream.IsAlive || !((FileStream) _stream.Target).CanRead)
				{
					// FileShare.ReadWrite lets other writers keep the file open while this
					// read-only stream exists.
					var stream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					// Weak reference with trackResurrection: an unreferenced stream may be
					// collected, and the next get opens a fresh one.
					_stream = new WeakReference(stream, true);
				}
				return (FileStream)_stream.Target;
			}
		}

		public string Name { 
			get
			{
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
				if (_stream.IsAlive)
				{
					((FileStream)_stream.Target).Dispose();
				}
				// Once cleared, the next Stream access reopens the file.
				_stream = null;
			}
		}
	}
}
