using System;

namespace SelroRia {
	public static class Binary {
		public static UInt16 Read16(Byte[] Buffer, UInt32 Offset) {
			// Reads big-endian: bytes 0x12,0x34 give 0x1234.
			return ((UInt16)((Buffer[Offset] << 8) | Buffer[Offset + 1]));
		}

		/// <summary>
		/// Reverses all eight bytes, so 0x0102030405060708 becomes 0x0807060504030201.
		/// </summary>
		public static UInt64 SwapUInt64(UInt64 Value) {
			return (
				(0x00000000000000FFUL & (Value >> 56)) |
				(0x000000000000FF00UL & (Value >> 40)) |
				(0x0000000000FF0000UL & (Value >> 24)) |
				(0x00000000FF000000UL & (Value >> 8)) |
				(0x000000FF00000000UL & (Value << 8)) |
				(0x0000FF0000000000UL & (Value << 24)) |
				(0x00FF000000000000UL & (Value << 40)) |
				(0xFF00000000000000UL & (Value << 56))
			);
		}
	}
}
