/*
 * Keeps one folder's subfolders and files in two dictionaries keyed by trimmed, case-sensitive
 * names. New files get their data by handing it to the owning volume, which appends it to its
 * shared buffer and returns a window over it. Adding a folder that already exists returns the
 * existing one, while adding a file under a taken name throws. Writing the image recurses through
 * subfolders before the folder's own files; folders produce no record of their own, only the files
 * they hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FSCommon;

namespace MemFS
{
	public class Directory : Entity, IDirectory
	{
		/// <summary>
		/// The owning volume, passed down to every subfolder so that any folder can store file
		/// data.
		/// </summary>
		private readonly Volume _root;
		private readonly Dictionary<EntityName, Directory> _subDirectories;
		private readonly Dictionary<EntityName, File> _files;

		internal Directory(EntityName name, Directory parent, Volume root) 
			: base(name, parent)
		{
			_root = root;
			_subDirectories = new Dictionary<EntityName, Directory>();
			_files = new Dictionary<EntityName, File>();
		}

		public IEnumerable<Directory> SubDirectories { get { return _subDirectories.Values; } }

		public IEnumerable<File> Files { get { return _files.Values; } }

		/// <summary>
		/// A second call with the same name, after trimming, returns the folder made by the first
		/// call.
		/// </summary>
		public Directory AddDirectory(string name)
		{
			var entityName = new EntityName(name);
			Directory directory;
			if (_subDirectories.TryGetValue(entityName, out directory))
			{
				return directory;
			}

			directory = new Directory(entityName, this, _root);
			_subDirectories.Add(entityName, directory);			

			return directory;
		}

		public File AddFile(string name, Stream data, ulong dataLength)
		{
			var entityName = NewFileName(name);
			var stream = _root.AddData(data, dataLength);

			var file = new File(entityName, this, stream);
			_files.Add(file.EntityName, file);

			return file;
		}

		public File AddFile(string name, Action<Stream> writeToStream)
		{
			var entityName = NewFileName(name);
			var stream = _root.AddData(writeToStream);

			var file = new File(entityName, this, stream);
			_files.Add(file.EntityName, file);

			return file;
		}

		/// <summary>
		/// A duplicate name is refused before its data is appended to the shared buffer.
		/// </summary>
		private EntityName NewFileName(string name)
		{
			var entityName = new EntityName(name);
			if (_files.ContainsKey(entityName))
			{
				throw new ArgumentException(string.Format("Файл {0} уже есть в папке.", name), "name");
			}
			return entityName;
		}

		public bool TryGetDirectory(string name, out Directory directory)
		{
			var entityName = new EntityName(name);
			return _subDirectories.TryGetValue(entityName, out directory);
		}

		public bool TryGetFile(string name, out File file)
		{
			var entityName = new EntityName(name);
			return _files.TryGetValue(entityName, out file);
		}

		/// <summary>
		/// Unlike the public overloads, this returns the existing file instead of throwing when the
		/// name is taken, and it takes an already built window rather than raw data.
		/// </summary>
		internal File AddFile(EntityName fileName, BlockStream stream)
		{
			File file;
			if (_files.TryGetValue(fileName, out file))
			{
				return file;
			}

			file = new File(fileName, this, stream);
			_files.Add(file.EntityName, file);

			return file;
		}

		internal void WriteToImage(Stream imageStream, StreamHelper streamHelper)
		{
			foreach (var directory in _subDirectories.Values)
			{
				directory.WriteToImage(imageStream, streamHelper);
			}

			foreach (var file in _files.Values)
			{
				file.WriteToImage(imageStream, streamHelper);
			}
		}

		#region IDirectory Members

		IEnumerable<IDirectory> IDirectory.SubDirectories
		{
			get { return SubDirectories; }
		}

		IEnumerable<IFile> IDirectory.Files
		{
			get { return Files; }
		}

		bool IDirectory.TryGetDirectory(string name, out IDirectory directory)
		{
			// An out IDirectory argument cannot receive a Directory variable directly, so the
			// result goes through a typed local and is then assigned.
			Directory innerDirectory;

			var result = TryGetDirectory(name, out innerDirectory);
			directory = innerDirectory;

			return result;
		}

		bool IDirectory.TryGetFile(string name, out IFile file)
		{
			File innerFile;

			var result = TryGetFile(name, out innerFile);
			file = innerFile;

			return result;
		}

		#endregion
	}
}
