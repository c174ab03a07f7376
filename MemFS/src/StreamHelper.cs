/*
 * Copies bytes from one stream to another through a single buffer that is allocated once per
 * instance and reused by every call. A copy runs either up to a given count or until the source
 * runs dry.
 */
using System;
using System.IO;

namespace MemFS
{
	public class StreamHelper
	{
		private readonly int _maxBufferSize;

		private byte[] _buffer;

		public StreamHelper(int maxBufferSize)
		{
			if (maxBufferSize > 0)
			{
				_maxBufferSize = maxBufferSize;
				_buffer = new byte[_maxBufferSize];
			}
			else
				throw new ArgumentOutOfRangeException("maxBufferSize", 
					"Zero buffer size or less than zero is not suitable.");
		}

		public long CopyFromStreamToStream(Stream readStream, Stream writeStream)
		{
			// With ulong.MaxValue as the limit the loop path always runs, so copying stops only
			// when a read returns zero.
			return CopyFromStreamToStream(readStream, writeStream, ulong.MaxValue);
		}

		public long CopyFromStreamToStream(Stream readStream, Stream writeStream, ulong dataLength)
		{
			if (readStream == null)
			{
				throw new ArgumentNullException("readStream");
			}

			if (writeStream == null)
			{
				throw new ArgumentNullException("writeStream");
			}

			if (!readStream.CanRead)
			{
				throw new ArgumentException("Stream is not readable.", "readStream");
			}

			if (!writeStream.CanWrite)
			{
				throw new ArgumentException("Stream is not writable.", "writeStream");
			}

			
			// The constructor guarantees the buffer size is positive, so this cast keeps its value
			// for comparison with the unsigned length.
			var maxBufferSize = (uint) _maxBufferSize;

			long bytesWrited = 0;

			// The short path does a single Read and writes only the bytes that it read.
			if (dataLength <= maxBufferSize)
			{
				var bytesToRead = (int) dataLength;
				
				bytesWrited = readStream.Read(_buffer, 0, bytesToRead);
				writeStream.Write(_buffer, 0, (int) bytesWrited);
			}
			else
			{
				var fullBytesLength = dataLength;
				int bytesRead;
				
				do
				{
					// Each pass asks for at most one buffer. With 150000 bytes and a 65535-byte
					// buffer it reads 65535, 65535 and 18930, then asks for 0 bytes, and that zero
					// result ends the loop; a source that ends sooner ends it sooner.
					var bytesToRead = (int) Math.Min(fullBytesLength, maxBufferSize);

					bytesRead = readStream.Read(_buffer, 0, bytesToRead);
					writeStream.Write(_buffer, 0, bytesRead);

					bytesWrited += bytesRead;
					fullBytesLength -= (uint) bytesRead;
					
				} while (bytesRead > 0);
			}

			return bytesWrited;
		}
	}
}
