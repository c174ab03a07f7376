/*
 * Keeps every file's data back to back in one memory stream, alongside a folder tree whose files
 * hold windows into that stream. New data is appended at the tracked end of the stream, and a
 * window is then cut over just the appended bytes. An image is a flat sequence of file records:
 * loading replays each record through AddFile, which rebuilds folders from the path, and saving
 * walks the tree so each file writes its own record. Dispose drops the tree, the stream and the
 * helper, and AddData refuses to run afterwards.
 */
using System;
using System.IO;

namespace MemFS
{
	public class Volume : IDisposable
	{
		/// <summary>
		/// 65535 is also the largest path length a record's two-byte field can hold, so any path
		/// fits in the read buffer.
		/// </summary>
		private const int bufferLength = 65535;         // 65 Кб.
		private const string rootDirName = "root";

		public static Volume CreateFromImage(Stream volumeImageStream)
		{
			const string stream = "volumeImageStream";

			if (volumeImageStream == null)
			{
				throw new ArgumentNullException(stream);
			}

			if (!volumeImageStream.CanRead)
			{
				throw new ArgumentNullException(stream, "Stream given is not readable.");
			}

			return new Volume(volumeImageStream);
		}

		private Directory _root;
		private Stream _stream;
		/// <summary>
		/// End of the written data; appends start here rather than at the stream's current
		/// position, which reads through windows move.
		/// </summary>
		private long _streamLength;

		private StreamHelper _streamHelper = new StreamHelper(bufferLength);

		private bool _isDisposed;

		public Volume()
		{
			_root = new Directory(new EntityName(rootDirName), null, this);
			_stream = new MemoryStream();
			_streamLength = 0;
		}

		private Volume(Stream volumeImageStream)
			: this()
		{
			var buffer = new byte[bufferLength];

			// Each pass reads one record; a short read of the path length, the path or the data
			// length ends the load.
			while (true)
			{
				var bytesReadPathLength = volumeImageStream.Read(buffer, 0, 2);
				if (bytesReadPathLength < 2)
				{
					break;
				}

				var pathLength = BitConverter.ToUInt16(buffer, 0);

				var bytesReadPath = volumeImageStream.Read(buffer, 0, pathLength);

				if(bytesReadPath < pathLength)
				{
					break;
				}

				var path = System.Text.Encoding.UTF8.GetString(buffer, 0, pathLength);


				var bytesReadDataLength = volumeImageStream.Read(buffer, 0, 4);

				if (bytesReadDataLength < 4)
				{
					break;
				}

				var dataLength = BitConverter.ToUInt32(buffer, 0);

				// AddFile copies dataLength bytes straight from the image stream, which leaves
				// that stream at the start of the next record; a path already loaded makes the
				// folder throw.
				AddFile(path, volumeImageStream, dataLength);
			}
		}

		public Directory Root
		{
			get { return _root; }
		}

		public long DataLength
		{
			get { return _streamLength; }
		}

		public void WriteToImage(Stream imageStream)
		{
			_root.WriteToImage(imageStream, _streamHelper);
		}

		public Directory AddDirectory(string name)
		{
			return _root.AddDirectory(name);
		}

		public File AddFile(string path, Stream data, ulong dataLength)
		{
			Directory directory;
			string fileName;

			SplitFileName(path, out directory, out fileName);

			return directory.AddFile(fileName, data, dataLength);
		}

		public File AddFile(string path, Action<Stream> addToStream)
		{
			Directory directory;
			string fileName;

			SplitFileName(path, out directory, out fileName);

			return directory.AddFile(fileName, addToStream);
		}

		/// <summary>
		/// Looks only among the root's direct children; the name is not split into a path.
		/// </summary>
		public bool TryGetDirectory(string name, out Directory directory)
		{
			return _root.TryGetDirectory(name, out directory);
		}

		public bool TryGetFile(string name, out File file)
		{
			return _root.TryGetFile(name, out file);
		}

		public void Dispose()
		{
			// The flag makes a second call do nothing.
			if (!_isDisposed && _stream != null)
			{
				_root = null;

				_stream.Dispose();
				_stream = null;

				_streamHelper = null;

				_isDisposed = true;
			}
		}

		internal BlockStream AddData(Action<Stream> writeToStream)
		{
			if (_isDisposed)
			{
				throw new ObjectDisposedException(typeof (Volume).Name);
			}

			var writeStreamPosition = _streamLength;
			// Windows reading the same stream move its position, so the writer is placed at the
			// tracked end first.
			_stream.Seek(writeStreamPosition, SeekOrigin.Begin);

			writeToStream.Invoke(_stream);

			// The size is taken from where the writer stopped: with 100 bytes stored and 40
			// written, the window starts at 100 with length 40 and the end becomes 140.
			_streamLength = _stream.Position;
			var dataLength = _streamLength - writeStreamPosition;

			return new BlockStream(_stream, writeStreamPosition, dataLength);
		}

		internal BlockStream AddData(Stream stream, ulong length)
		{
			if (_isDisposed)
			{
				throw new ObjectDisposedException(typeof (Volume).Name);
			}

			// Wraps the copy as a writer so that both overloads share the same append logic.
			Action<Stream> writeToStream = 
				rootStream => _streamHelper.CopyFromStreamToStream(stream, rootStream, length);

			return AddData(writeToStream);
		}

		private void SplitFileName(string path, out Directory directory, out string fileName)
		{
			// Both separators are accepted; empty segments from a leading, doubled or trailing
			// separator are skipped below.
			string[] pathParts = path.Split(new[] {'\\', '/'});

			string[] pathPartsWithoutEntityName;
			// A last segment is the file name, with or without an extension; a path that ends in a
			// separator leaves fileName null and the whole path is made into folders, so AddFile
			// then fails on the null name.
			if (!string.IsNullOrEmpty(pathParts[pathParts.Length - 1]))
			{
				var pathPartsWithoutEntityNameLength = pathParts.Length - 1;

				pathPartsWithoutEntityName = new string[pathPartsWithoutEntityNameLength];

				Array.Copy(pathParts, pathPartsWithoutEntityName, pathPartsWithoutEntityNameLength);

				fileName = pathParts[pathPartsWithoutEntityNameLength];
			}
			else
			{
				pathPartsWithoutEntityName = pathParts;
				fileName = null;
			}

			// Missing folders are created along the way and existing ones are reused, so
			// "docs/img/a.png" gives folders docs and img under the root and the file name a.png.
			directory = Root;
			foreach (var dirName in pathPartsWithoutEntityName)
			{
				if (dirName == null || string.IsNullOrEmpty(dirName))
				{
					continue;
				}

				var subDirectory = directory.AddDirectory(dirName);
				directory = subDirectory;
			}
		}
	}
}
