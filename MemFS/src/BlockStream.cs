/*
 * Exposes a read-only window of a parent stream, starting at a fixed offset and running for a
 * fixed length, with its own position counted from zero. Before each parent read or move, it seeks
 * the parent to offset plus that position. This lets several windows share one parent whose
 * position any of them may have moved. Writes and length changes throw.
 */
using System;
using System.IO;

namespace MemFS
{
	public class BlockStream : Stream
	{
		private readonly Stream _parent;
		private readonly long _offset;
		private long _length;
		/// <summary>
		/// Position inside the window, from 0 to _length; the parent position is derived from it
		/// rather than stored.
		/// </summary>
		private long _position;

		public BlockStream(Stream parentStream, long offset, long length)
		{
			_parent = parentStream;
			_offset = offset;
			_length = length;
		}

		#region Stream Members

		public override bool CanRead
		{
			get
			{
				SetParentPosition();
				return _parent.CanRead;
			}
		}

		public override bool CanSeek
		{
			get { return _parent.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		/// <summary>
		/// Close and Flush do nothing, so disposing a window leaves the shared parent stream open.
		/// </summary>
		public override void Close()
		{}

		public override void Flush()
		{}

		public override long Length
		{
			get { return _length; }
		}

		public override long Position
		{
			get { return _position; }
			set { Seek(value, SeekOrigin.Begin); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (_position >= _length || _position < 0 || count <= 0)
			{
				return 0;
			}

			int bytesToRead;
			// Clamps the read to the window end: with length 10, position 7 and count 5, 12 is not
			// below 10, so 3 bytes are read.
			if (_position + count < _length)
			{
				bytesToRead = count;
			}
			else
			{
				bytesToRead = (int) (_length - _position);
			}

			// The parent may have been moved by another window or by a writer since the last call,
			// so it is repositioned on every read.
			SetParentPosition();

			var bytesRead = _parent.Read(buffer, offset, bytesToRead);

			_position += bytesRead;

			return bytesRead;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			long newPosition;
			switch (origin)
			{
				case SeekOrigin.Current:
					newPosition = _position;
					break;
				case SeekOrigin.End:
					// End is one past the last byte, so Seek(0, End) lands at length.
					newPosition = _length;
					break;
				default:
					newPosition = 0;
					break;
			}

			newPosition += offset;
			if (newPosition < 0 || newPosition > _length)
			{
				throw new InvalidOperationException("");
			}

			if (newPosition == _position)
			{
				return _position;
			}

			_position = newPosition;
			
            SetParentPosition();

			return _position;
		}

		public override void SetLength(long value)
		{
			throw new InvalidOperationException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new InvalidOperationException();
		}

		#endregion

		private void SetParentPosition()
		{
			var parentPosition = _position + _offset;
			_parent.Seek(parentPosition, SeekOrigin.Begin);
		}
	}
}
