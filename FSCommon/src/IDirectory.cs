/*
 * Directory contract: list its children or look one up by name. A Try method gives false and a
 * null out value when the entry is absent.
 */
using System.Collections.Generic;

namespace FSCommon
{
	public interface IDirectory : IEntity
	{
		IEnumerable<IDirectory> SubDirectories { get; }
		IEnumerable<IFile> Files { get; }
		bool TryGetDirectory(string name, out IDirectory directory);
		bool TryGetFile(string name, out IFile file);
	}
}
