/*
 * Binds a name and parent folder to a window over the volume buffer and writes that file as one
 * image record. A record is a two-byte path length, the UTF-8 path, a four-byte data length, then
 * the data. Volume's image constructor reads records back in this same layout.
 */
using System;
using System.IO;
using FSCommon;

namespace MemFS
{
	public class File : Entity, IFile
	{
		private readonly BlockStream _stream;

		internal File(EntityName name, Directory directory, BlockStream stream) : base(name, directory)
		{
			_stream = stream;
		}

		public BlockStream Stream
		{
			get { return _stream; }
		}

		internal void WriteToImage(Stream imageStream, StreamHelper streamHelper)
		{
			// The record stores the data length in four bytes, so a length above uint.MaxValue
			// cannot be encoded.
			if (_stream.Length > uint.MaxValue)
			{
				throw new Exception(
					string.Format(
						"Размер файла {0} превышает {1} байт. Такой файл не может быть добавлен в образ.",
						Path, _stream.Length));
			}

			byte[] pathBytes = System.Text.Encoding.UTF8.GetBytes(Path);

			// BitConverter uses the machine's byte order, and the reader in Volume decodes with it
			// the same way.
			byte[] pathBytesLengthBytes = BitConverter.GetBytes((UInt16)pathBytes.Length);

			imageStream.Write(pathBytesLengthBytes, 0, pathBytesLengthBytes.Length);
			imageStream.Write(pathBytes, 0, pathBytes.Length);

			var streamLength = (uint)_stream.Length;
			byte[] lengthBytes = BitConverter.GetBytes(streamLength);
			imageStream.Write(lengthBytes, 0, lengthBytes.Length);

			// The block stream reads from its own position, so it is moved to its start first.
			_stream.Seek(0, SeekOrigin.Begin);
			streamHelper.CopyFromStreamToStream(_stream, imageStream, streamLength);
		}

		#region IFile Members

		Stream IFile.Stream
		{
			get { return Stream; }
		}

		#endregion
	}
}
