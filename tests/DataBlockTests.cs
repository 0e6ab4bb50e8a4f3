using System;
using Xunit;

namespace SelroRia.Tests {
	public class DataBlockTests {
		[Fact]
		public void BlockAtTheEndOfTheBufferIsEditedAndWrittenBack() {
			Byte[] Buffer = new Byte[16];
			for (Int32 i = 0; i < Buffer.Length; i++) {
				Buffer[i] = (Byte)i;
			}

			DataBlock Block = new DataBlock(Buffer, 12, 4);
			Assert.Equal(12, Block[0]);
			Assert.Equal(0x0C0D, Block.GetUInt16(0));

			Block[1] = 0xAA;
			Assert.Equal(DataBlock.AccessResult.OK, Block.WriteBack(Buffer));
			Assert.Equal(0xAA, Buffer[13]);
			Assert.Equal(DataBlock.AccessResult.WasUnchanged, Block.WriteBack(Buffer));

			Block[0] = 0x55;
			Assert.Equal(DataBlock.AccessResult.OK, Block.Reload(Buffer));
			Assert.Equal(12, Block[0]);
			Assert.Equal(DataBlock.AccessResult.WasUnchanged, Block.WriteBack(Buffer));
		}

		[Fact]
		public void MissingOrShortBuffersAreRefused() {
			Assert.Throws<ArgumentException>(() => new DataBlock(null, 0, 4));
			Assert.Throws<ArgumentException>(() => new DataBlock(new Byte[15], 12, 4));

			DataBlock Block = new DataBlock(new Byte[16], 12, 4);
			Assert.Equal(DataBlock.AccessResult.ReadError, Block.Reload(null));
			Assert.Equal(DataBlock.AccessResult.ReadError, Block.Reload(new Byte[15]));

			Block[0] = 1;
			Assert.Equal(DataBlock.AccessResult.WriteError, Block.WriteBack(null));
			Assert.Equal(DataBlock.AccessResult.WriteError, Block.WriteBack(new Byte[15]));
		}
	}
}
