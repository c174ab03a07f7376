/*
 * File contract that adds a readable stream over the file's contents.
 */
using System.IO;

namespace FSCommon
{
	public interface IFile : IEntity
	{
		Stream Stream { get; }
	}
}
