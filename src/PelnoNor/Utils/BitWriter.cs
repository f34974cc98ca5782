using System.IO;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Writes values of any bit length to a stream, most significant bit first. BitReader reads them back.
	/// </summary>
	public class BitWriter
	{
		private readonly Stream _stream;
		private int _byte;
		private int _bitCount;

		public BitWriter(Stream stream)
		{
			_stream = stream;
		}

		public void Write(long value, int bits)
		{
			for (int i = bits - 1; i >= 0; i--)
			{
				_byte = (_byte << 1) | (int) ((value >> i) & 1);
				if (++_bitCount == 8)
					Flush();
			}
		}

		/// <summary>
		/// Writes the pending bits padded with zeros to a whole byte, so the next value starts on a new byte.
		/// </summary>
		public void Flush()
		{
			if (_bitCount == 0)
				return;
			_stream.WriteByte((byte) (_byte << (8 - _bitCount)));
			_byte = 0;
			_bitCount = 0;
		}
	}
}
