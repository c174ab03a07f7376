/*
 * Wraps a trimmed name as a value type whose equality and hash use ordinal, case-sensitive string
 * comparison, so " a.txt " and "a.txt" are the same key but "A.txt" is not.
 */
using System;

namespace MemFS
{
	internal struct EntityName : IEquatable<EntityName>
	{
		private readonly string _entityName;

		public EntityName(string name)
		{
			// Null and empty names throw; a name made only of spaces passes and becomes empty
			// after trimming.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}

			_entityName = name.Trim();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is EntityName))
			{
				return false;
			}

			return ((EntityName) obj).Equals(this);
		}

		#region IEquatable<EntityName> Members

		public bool Equals(EntityName other)
		{
			return _entityName.Equals(other._entityName);
		}

		#endregion

		public override int GetHashCode()
		{
			return _entityName.GetHashCode();
		}

		public override string ToString()
		{
			return _entityName;
		}
	}
}
