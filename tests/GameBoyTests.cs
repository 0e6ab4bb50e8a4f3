using System;
using System.IO;
using System.Text;
using SelroRia.Machine;
using Xunit;

namespace SelroRia.Tests {
	public class GameBoyTests {
		/// <summary>
		/// Writes a 4 KB ROM to a temp file: bytes 0x00-0x67 count up, so each vector is known,
		/// title "TEST" with the colour-only flag 0xC0, and a header that IsIdentityValid accepts
		/// unless CartType says otherwise.
		/// </summary>
		private static String WriteROM(Byte CartType = 0x1B) {
			Byte[] Data = new Byte[0x1000];
			for (Int32 i = 0; i < 0x68; i++) {
				Data[i] = (Byte)i;
			}
			Encoding.ASCII.GetBytes("TEST").CopyTo(Data, 0x134);
			Data[0x143] = 0xC0;
			Data[0x147] = CartType;
			Data[0x148] = 0x01;
			Data[0x149] = 0x02;
			Data[0x14A] = 0x01;
			Data[0x14B] = 0x33;
			Data[0x14C] = 0x02;

			String Filename = Path.GetTempFileName();
			File.WriteAllBytes(Filename, Data);

			return (Filename);
		}

		private static GameBoy.ROM OpenROM(Byte CartType = 0x1B) {
			String Filename = WriteROM(CartType);
			GameBoy.ROM Rom = new GameBoy.ROM(Filename);
			File.Delete(Filename);

			return (Rom);
		}

		[Fact]
		public void PointersAndOffsetsConvertBothWays() {
			Assert.Equal(0x8000u, GameBoy.Pointer2Offset(0x020040));
			Assert.Equal(0x020040u, GameBoy.Offset2Pointer(0x8000));
			Assert.Equal(0u, GameBoy.Pointer2Offset(0));
			Assert.Equal(0x0100u, GameBoy.Pointer2Offset(0x0041));
			Assert.Equal(0x0041u, GameBoy.Offset2Pointer(0x0100));
			Assert.Equal((Byte)2, GameBoy.BankFromOffset(0x8000));
		}

		[Fact]
		public void OpenReadsTheHeader() {
			GameBoy.ROM Rom = OpenROM();

			GameBoy.ROM.Identity Ident = Rom.ActiveIdentity;
			Assert.Equal(0x1000, Rom.Data.Length);
			Assert.Equal("TEST", Ident.Title);
			Assert.Equal(new UInt16[] { 0x1B, 0x01, 0x02, 0x01, 0x33, 0x02 }, new[] { Ident.CartType, Ident.ROMSize, Ident.RAMSize, Ident.Region, Ident.Licensee, Ident.Version });
			Assert.True(Ident.VectorData.Compare(new GameBoy.ROM.Identity.Vectors(Rst00: 0x0001020304050607, Joypad: 0x6061626364656667)));
			Assert.False(Ident.VectorData.Compare(new GameBoy.ROM.Identity.Vectors(Rst00: 0x0706050403020100)));
		}

		[Fact]
		public void IdentifyMatchesPatternsAndRefusesInvalidHeaders() {
			GameBoy.ROM Rom = OpenROM();

			Int32 No = 0;
			GameBoy.ROM.Identity[] Known = { new GameBoy.ROM.Identity("Other", T: "OTHER"), new GameBoy.ROM.Identity("Match", VD: new GameBoy.ROM.Identity.Vectors(Joypad: 0x6061626364656667), CT: 0x1B) };
			Assert.Equal(GameBoy.ROM.Identity.IdentityResult.OK, Rom.Identify(ref Known, ref No));
			Assert.Equal(1, No);
			Assert.Equal("Match", Known[1].Description);
			Assert.Equal("TEST", Known[1].Title);

			GameBoy.ROM.Identity[] Unknown = { new GameBoy.ROM.Identity("Version", V: 0x07), new GameBoy.ROM.Identity("Vectors", VD: new GameBoy.ROM.Identity.Vectors(Rst00: 1)) };
			Assert.Equal(GameBoy.ROM.Identity.IdentityResult.UnknownROM, Rom.Identify(ref Unknown, ref No));
			Assert.Equal(-1, No);

			GameBoy.ROM Invalid = OpenROM(CartType: 0x50);
			GameBoy.ROM.Identity Any = new GameBoy.ROM.Identity("Any");
			Assert.Equal(GameBoy.ROM.Identity.IdentityResult.InvalidROM, Invalid.Identify(ref Any));
		}

		[Fact]
		public void SaveWritesTheEditedData() {
			String Filename = WriteROM();
			GameBoy.ROM Rom = new GameBoy.ROM(Filename);
			Rom.Data[0x200] = 0x5A;
			Rom.Save();

			Byte Saved = new GameBoy.ROM(Filename).Data[0x200];
			File.Delete(Filename);
			Assert.Equal(0x5A, Saved);
		}
	}
}
