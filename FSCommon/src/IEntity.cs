/*
 * Common to files and directories: a name, a full path and the directory that contains them.
 */
namespace FSCommon
{
	public interface IEntity
	{
		string Name { get; }
		string Path { get; }
		IDirectory ParentDirectory { get; }
	}
}
