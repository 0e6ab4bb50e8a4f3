using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using SelroRia.Machine;

namespace SelroRia.Example {
	public static class Program {
		/// <summary>
		/// Usage: ROM [ADDRESS PNG]. Prints the header of ROM; given a hex file ADDRESS and a PNG
		/// path, decompresses the tile data at ADDRESS and saves the tile sheet as PNG.
		/// </summary>
		public static Int32 Main(String[] Args) {
			if (Args.Length != 1 && Args.Length != 3) {
				Console.Error.WriteLine("Usage: ROM [ADDRESS PNG]");
				return (2);
			}

			try {
				GameBoy.ROM Rom = new GameBoy.ROM(Args[0]);
				GameBoy.ROM.Identity Ident = Rom.ActiveIdentity;
				Console.WriteLine("Title:     {0}", Ident.Title);
				Console.WriteLine("Cart type: 0x{0:X2}", Ident.CartType);
				Console.WriteLine("ROM size:  0x{0:X2}", Ident.ROMSize);
				Console.WriteLine("RAM size:  0x{0:X2}", Ident.RAMSize);
				Console.WriteLine("Region:    0x{0:X2}", Ident.Region);
				Console.WriteLine("Licensee:  0x{0:X2}", Ident.Licensee);
				Console.WriteLine("Version:   0x{0:X2}", Ident.Version);
				Console.WriteLine("Valid:     {0}", Ident.IsIdentityValid());

				if (Args.Length == 3) {
					UInt32 Address = UInt32.Parse(Args[1].Replace("0x", String.Empty), NumberStyles.HexNumber);
					GameBoy.TileCollection Tiles = new GameBoy.TileCollection();
					Tiles.DecompressGSC(Rom.Data, Address, 0);
					Tiles.LoadTiles(0, 0);
					Tiles.TilesetBitmap.Save(Args[2], ImageFormat.Png);
					Console.WriteLine("Saved {0} tiles to {1}", Tiles.TotalTilesLoaded, Args[2]);
				}
			}
			catch (Exception Error) when (Error is IOException || Error is UnauthorizedAccessException) {
				Console.Error.WriteLine("Error: {0}", Error.Message);
				return (1);
			}

			return (0);
		}
	}
}
