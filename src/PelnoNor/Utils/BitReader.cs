using System.IO;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Reads values of any bit length from a stream, most significant bit first, as BitWriter writes them.
	/// </summary>
	public class BitReader
	{
		private readonly Stream _stream;
		private int _byte;
		private int _bitsLeft;

		public BitReader(Stream stream)
		{
			_stream = stream;
		}

		public ulong Read(int bits)
		{
			ulong value = 0;
			for (int i = 0; i < bits; i++)
			{
				if (_bitsLeft == 0)
				{
					_byte = _stream.ReadByte();
					if (_byte < 0)
						throw new EndOfStreamException();
					_bitsLeft = 8;
				}
				value = (value << 1) | (uint) ((_byte >> --_bitsLeft) & 1);
			}
			return value;
		}

		public void Skip(int bits)
		{
			for (; bits > 0; bits--)
				Read(1);
		}

		public byte[] ReadBytes(int count)
		{
			var bytes = new byte[count];
			for (int i = 0; i < count; i++)
				bytes[i] = (byte) Read(8);
			return bytes;
		}
	}
}
