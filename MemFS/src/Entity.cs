/*
 * Holds the name and parent folder shared by folders and files, and builds a path from them.
 */
using System.IO;
using FSCommon;

namespace MemFS
{
	public abstract class Entity : IEntity
	{
		private EntityName _name;
		private Directory _parentDirectory;

		internal Entity(EntityName name, Directory parentDirectory)
		{
			_name = name;
			_parentDirectory = parentDirectory;
		}

		public string Name
		{
			get { return _name.ToString(); }
		}

		public string Path
		{
			get
			{
				// Paths are relative to the volume root. An entry whose parent has no parent sits
				// directly in the root, so the root's name is left out: a file a.txt in folder
				// docs gives docs, the platform separator, then a.txt.
				if (_parentDirectory.ParentDirectory == null)
				{
					return _name.ToString();
				}

				return System.IO.Path.Combine(_parentDirectory.Path, _name.ToString());
			}
		}

		public Directory ParentDirectory
		{
			get { return _parentDirectory; }
		}

		internal EntityName EntityName
		{
			get { return _name; }
		}

		public override string ToString()
		{
			return _name.ToString();
		}

		#region IEntity Members

		IDirectory IEntity.ParentDirectory
		{
			get { return ParentDirectory; }
		}

		#endregion
	}
}
