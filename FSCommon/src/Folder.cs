/*
 * Represents an existing directory and caches its children. Subfolders are created when first
 * looked up and kept by full path. Files are listed once, on first access, and kept by name.
 * Dispose passes on to each cached folder and file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FSCommon
{
	public class Folder : IDirectory, IDisposable
	{
		/// <summary>
		/// Keyed by the combined path rather than the bare name, and filled only by
		/// TryGetDirectory.
		/// </summary>
		private Dictionary<string, Folder> _folders = new Dictionary<string, Folder>();

		private string _name;
		private Dictionary<string, File> _files;
		private bool _isDisposed;

		public Folder(string folderPath)
		{
			if (Directory.Exists(folderPath))
			{
				Path = folderPath;
				_name = System.IO.Path.GetFileName(Path);
			}
			else
			{
				throw new DirectoryNotFoundException(folderPath);
			}
		}

		public IEnumerable<IDirectory> SubDirectories
		{
			get { throw new NotImplementedException(); }
		}

		IEnumerable<IFile> IDirectory.Files
		{
			get { return Files; }
		}

		public IEnumerable<File> Files
		{
			get
			{
				// The list is a snapshot from the first read, so files added on disk later are not
				// shown here.
				if (_files == null)
				{
					SetFiles();
				}
				return _files.Values;
			}
		}

		private void SetFiles()
		{
			// Keys are bare file names, which TryGetFile then uses for its lookup.
			_files = Directory.GetFiles(Path)
				.Select(filePath => new File(filePath))
				.ToDictionary(file => file.Name);
		}

		public string Name { get { return _name; } }

		public string Path { get; private set; }

		public IDirectory ParentDirectory
		{
			get { throw new NotImplementedException(); }
		}

		public bool TryGetDirectory(string name, out IDirectory directory)
		{
			string path = System.IO.Path.Combine(Path, name);
			Folder fullFolder;
			// A cached folder is still checked against the disk, so one deleted since then is
			// reported missing but stays in the cache.
			if (_folders.TryGetValue(path, out fullFolder))
			{
				if (Directory.Exists(path))
				{
					directory = fullFolder;
					return true;
				}
				else
				{
					directory = null;
					return false;
				}
			} 
			else if(Directory.Exists(path)) 
			{
					// Cached on first success, so later lookups of the same name return this same
					// instance.
					fullFolder = new Folder(path);
					_folders.Add(path, fullFolder);
					directory = fullFolder;
					return true;
			}
			else
			{
				directory = null;
				return false;
			}
		}

		public bool TryGetFile(string name, out IFile file)
		{
			string path = System.IO.Path.Combine(Path, name);
			if (_files == null)
			{
				SetFiles();
			}
			File fullFile;
			// The lookup uses the bare name, while the disk check below uses the combined path.
			if (_files.TryGetValue(name, out fullFile))
			{
				file = fullFile;
				return true;
			}
			else
			{
				// A file that exists on disk but not in the cached list is returned as it is,
				// without joining the list.
				if (System.IO.File.Exists(path))
				{
					file = new File(path);
					return true;
				}
				file = null;
				return false;
			}
		}

		public void Dispose()
		{
			// The flag makes repeated calls harmless, and files that were never listed are
			// skipped.
			if (!_isDisposed)
			{
				if (_folders != null)
				{
					foreach (var folder in _folders.Values)
					{
						folder.Dispose();
					}
				}
				if (_files != null)
				{
					foreach (var file in _files.Values)
					{
						file.Dispose();
					}
				}
				_isDisposed = true;
			}
		}
	}
}
