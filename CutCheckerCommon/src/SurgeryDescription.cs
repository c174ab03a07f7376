/*
 * Defines the identity of an operation (id, name and description), which every operation type
 * shares, and a description variant that adds a preview image. Identity rests on the id alone:
 * Equals and GetHashCode use only Id, so a description, a SurgeryData and a converted Surgery with
 * the same id are equal. ToString shows the name.
 */
using System;

namespace CutChecker.Common
{
    public class SurgeryDescription : SurgeryIdentifier
    {
        public SurgeryDescription(string id, string name, string description)
            : base(id, name, description)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }
        }

        public SurgeryDescription(string id, string name, string description, Image previewImage)
            : this(id, name, description)
        {
            PreviewImage = previewImage;
        }

        public Image PreviewImage { get; private set; }
    }

    public class SurgeryIdentifier
    {
        public SurgeryIdentifier(string id, string name, string description)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            // This check is reached only with a non-null id, so it rejects the empty string.
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Значение параметра не может быть пустым.", "id");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            Id = id;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Returns a plain identifier with the same id, name and description, without the
        /// operation's field, stages or data.
        /// </summary>
        public static SurgeryIdentifier ConvertFrom(Surgery surgery)
        {
            return new SurgeryIdentifier(surgery.Id, surgery.Name, surgery.Description);
        }

        /// <summary>
        /// Уникальный идентификатор операции.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Название.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Описание.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Any identifier, a description or an operation, is equal to one with the same id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SurgeryIdentifier))
            {
                return false;
            }

            return Equals((SurgeryIdentifier) obj);
        }

        public bool Equals(SurgeryIdentifier other)
        {
            // String.Equals here is ordinal and case-sensitive, so ids that differ only in case
            // are different.
            return Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            // Hashes the id alone, which keeps it consistent with Equals, so identifiers can serve
            // as dictionary keys.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            // Name is never null, since the constructor rejects null.
            return Name;
        }
    }
}
