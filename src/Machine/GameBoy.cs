using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace SelroRia.Machine {
	public class GameBoy {
		/// <summary>
		/// Pointer layout is bank in bits 16-23, then the two address bytes stored low byte first.
		/// For example, 0x020040 swaps to 0x4000 and adds 0x4000 for bank 1, giving 0x8000. Zero
		/// maps to zero.
		/// </summary>
		public static UInt32 Pointer2Offset(UInt32 Pointer) {
			if (Pointer == 0) {
				return (0);
			}

			UInt32 Offset = ((Pointer & 0xFF00) >> 8) | ((Pointer & 0x00FF) << 8);
			// Without a bank byte, an address in 0x4000-0x7FFF is folded down by 0x4000.
			if (Pointer >= 0x10000) {
				Byte Bank = (Byte)(((Pointer & 0xFF0000) >> 16) - 1);
				Offset += 0x4000u * Bank;
			}
			else if (Offset >= 0x4000) {
				Offset -= 0x4000;
			}

			return (Offset);
		}

		public static UInt32 Offset2Pointer(UInt32 Offset) {
			// Bank 0 and addresses below 0x4000 are both lifted into 0x4000-0x7FFF. The result
			// matches the input layout of Pointer2Offset, with the bank byte not incremented.
			Byte Bank = (Byte)(Offset / 0x4000);
			UInt32 Pointer = Offset & 0x3FFF;
			if (Bank == 0) {
				Pointer += 0x4000;
			}

			if (Pointer <= 0x3FFF) {
				Pointer += 0x4000;
			}
			else if (Pointer > 0x7FFF) {
				if (Pointer <= 0xBFFF) {
					Pointer -= 0x4000;
				}
				else {
					Pointer -= 0x8000;
				}
			}

			return (((UInt32)Bank << 16) | ((Pointer & 0xFF00) >> 8) | ((Pointer & 0x00FF) << 8));
		}

		public static Byte BankFromOffset(UInt32 Offset) {
			// Takes bits 14-23, so offsets above 0xFFFFFF lose their high bits.
			return ((Byte)((Offset & 0xFFC000) >> 14));
		}

		public class ROM {
			private String _Filename = null;
			private Byte[] _Data = null;

			public Identity ActiveIdentity { get; private set; }
			public Byte[] Data {
				get {
					return (this._Data);
				}
			}

			public ROM() {
			}
			public ROM(String Filename) {
				this.Open(Filename);
			}

			public void Open(String Filename) {
				this._Filename = Filename;

				Stream Input = new FileStream(this._Filename, FileMode.Open, FileAccess.Read);
				BinaryReader Reader = new BinaryReader(Input);

				Reader.BaseStream.Seek(0, SeekOrigin.Begin);
				// Reads the whole file into memory, so the header reads below need at least 0x14D
				// bytes.
				this._Data = new Byte[Input.Length];
				if (Input.Read(this._Data, 0, this._Data.Length) != this._Data.Length) {
					throw new Exception("Mismatch of file size and bytes read!");
				}
				Reader.Close();

				// Each vector is eight bytes, made big-endian with SwapUInt64 so that comparisons
				// match the byte order in the file.
				Identity.Vectors VectorData = new Identity.Vectors(Rst00: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 0)), Rst08: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 8)), Rst10: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 16)), Rst18: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 24)), Rst20: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 32)), Rst28: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 40)), Rst30: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 48)), Rst38: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 56)), VBlank: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 64)), LCDCStatus: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 72)), Timer: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 80)), Serial: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 88)), Joypad: Binary.SwapUInt64(BitConverter.ToUInt64(this._Data, 96)));
				// Single-byte header fields are widened to UInt16, so they can never equal the
				// 0xDEAD-style "unset" markers.
				this.ActiveIdentity = new Identity(D: String.Empty, VD: VectorData, T: Encoding.GetEncoding(1252).GetString(this._Data, 0x134, 16).Trim('\0', '€', 'À'), CT: this._Data[0x147], ROMSz: this._Data[0x148], RAMSz: this._Data[0x149], R: this._Data[0x14A], L: this._Data[0x14B], V: this._Data[0x14C]);
			}

			public void Save() {
				// FileMode.Open keeps the existing file and overwrites it from the start. Bytes
				// past the buffer length are left in place.
				Stream Output = new FileStream(this._Filename, FileMode.Open, FileAccess.Write);
				BinaryWriter Writer = new BinaryWriter(Output);

				Writer.Write(this._Data);
				Writer.Close();
			}

			public Identity.IdentityResult Identify(ref Identity[] Ident, ref Int32 No) {
				if (this.ActiveIdentity.IsIdentityValid() == false) {
					return (Identity.IdentityResult.InvalidROM);
				}

				// No ends up as the index of the first match, or -1 if nothing matched.
				for (No = 0; No < Ident.Length; No++) {
					if (this.Identify(ref Ident[No]) == Identity.IdentityResult.OK) {
						return (Identity.IdentityResult.OK);
					}
				}

				No = -1;

				return (Identity.IdentityResult.UnknownROM);
			}

			public Identity.IdentityResult Identify(ref Identity Ident) {
				if (this.ActiveIdentity.IsIdentityValid() == false) {
					return (Identity.IdentityResult.InvalidROM);
				}

				if (Ident.Compare(this.ActiveIdentity) == true) {
					this.ActiveIdentity.Description = Ident.Description;
					// On a match the caller's entry is replaced by the loaded identity, with the
					// description taken from the entry.
					Ident = this.ActiveIdentity;

					return (Identity.IdentityResult.OK);
				}

				return (Identity.IdentityResult.UnknownROM);
			}

			public class Identity {
				public String Description { get; set; }
				public String Title { get; private set; }
				public Vectors VectorData { get; private set; }
				public UInt16 CartType { get; private set; }
				public UInt16 ROMSize { get; private set; }
				public UInt16 RAMSize { get; private set; }
				public UInt16 Region { get; private set; }
				public UInt16 Licensee { get; private set; }
				public UInt16 Version { get; private set; }

				/// <summary>
				/// Marker values mean "not specified". Compare and IsIdentityValid treat fields
				/// holding them as wildcards.
				/// </summary>
				private const UInt16 CartTypeDefault = 0xDEAD;
				private const UInt16 ROMSizeDefault = 0xBEEF;
				private const UInt16 RAMSizeDefault = 0xDEAF;
				private const UInt16 RegionDefault = 0xBABE;
				private const UInt16 LicenseeDefault = 0xF00D;
				private const UInt16 VersionDefault = 0xB00B;

				public enum IdentityResult {
					InvalidROM = -2,
					UnknownROM = -1,
					OK = 0
				}

				public Identity(String D, Vectors VD = null, String T = null, UInt16 CT = Identity.CartTypeDefault, UInt16 ROMSz = Identity.ROMSizeDefault, UInt16 RAMSz = Identity.RAMSizeDefault, UInt16 R = Identity.RegionDefault, UInt16 L = Identity.LicenseeDefault, UInt16 V = Identity.VersionDefault) {
					this.Description = D;
					this.VectorData = VD;
					this.Title = T;
					this.CartType = CT;
					this.ROMSize = ROMSz;
					this.RAMSize = RAMSz;
					this.Region = R;
					this.Licensee = L;
					this.Version = V;
				}

				public Boolean Compare(Identity Check) {
					// This instance is the pattern. Its null or marker fields match anything,
					// while Check must have VectorData when this one does.
					if ((this.VectorData == null ? true : Check.VectorData.Compare(this.VectorData)) == true) {
						if ((this.Title == null ? true : this.Title == Check.Title) == true) {
							if ((this.CartType == Identity.CartTypeDefault ? true : this.CartType == Check.CartType) == true) {
								if ((this.ROMSize == Identity.ROMSizeDefault ? true : this.ROMSize == Check.ROMSize) == true) {
									if ((this.RAMSize == Identity.RAMSizeDefault ? true : this.RAMSize == Check.RAMSize) == true) {
										if ((this.Region == Identity.RegionDefault ? true : this.Region == Check.Region) == true) {
											if ((this.Licensee == Identity.LicenseeDefault ? true : this.Licensee == Check.Licensee) == true) {
												if ((this.Version == Identity.VersionDefault ? true : this.Version == Check.Version) == true) {
													return (true);
												}
											}
										}
									}
								}
							}
						}
					}

					return (false);
				}

				public Boolean IsIdentityValid() {
					// Accepts only the listed ranges of raw header byte values. Licensee and
					// Version are not checked.
					if ((this.CartType == Identity.CartTypeDefault ? true : (this.CartType >= 0x00 && this.CartType <= 0x1E) || (this.CartType >= 0xFC && this.CartType <= 0xFF)) == true) {
						if ((this.ROMSize == Identity.ROMSizeDefault ? true : (this.ROMSize >= 0x00 && this.ROMSize <= 0x07) || (this.ROMSize >= 0x52 && this.ROMSize <= 0x54)) == true) {
							if ((this.RAMSize == Identity.RAMSizeDefault ? true : (this.RAMSize >= 0x00 && this.RAMSize <= 0x05)) == true) {
								if ((this.Region == Identity.RegionDefault ? true : this.Region == 0x00 || this.Region == 0x01) == true) {
									return (true);
								}
							}
						}
					}

					return (false);
				}

				public class Vectors {
					private UInt64 _Rst00 = Vectors.Default;
					private UInt64 _Rst08 = Vectors.Default;
					private UInt64 _Rst10 = Vectors.Default;
					private UInt64 _Rst18 = Vectors.Default;
					private UInt64 _Rst20 = Vectors.Default;
					private UInt64 _Rst28 = Vectors.Default;
					private UInt64 _Rst30 = Vectors.Default;
					private UInt64 _Rst38 = Vectors.Default;
					private UInt64 _VBlank = Vectors.Default;
					private UInt64 _LCDCStatus = Vectors.Default;
					private UInt64 _Timer = Vectors.Default;
					private UInt64 _Serial = Vectors.Default;
					private UInt64 _Joypad = Vectors.Default;

					/// <summary>
					/// A field holding this value is a wildcard in Compare. Here the wildcard side
					/// is the argument, not this instance.
					/// </summary>
					private const UInt64 Default = 0xAAAAAAAAAAAAAAAA;

					public Vectors(UInt64 Rst00 = Vectors.Default, UInt64 Rst08 = Vectors.Default, UInt64 Rst10 = Vectors.Default, UInt64 Rst18 = Vectors.Default, UInt64 Rst20 = Vectors.Default, UInt64 Rst28 = Vectors.Default, UInt64 Rst30 = Vectors.Default, UInt64 Rst38 = Vectors.Default, UInt64 VBlank = Vectors.Default, UInt64 LCDCStatus = Vectors.Default, UInt64 Timer = Vectors.Default, UInt64 Serial = Vectors.Default, UInt64 Joypad = Vectors.Default) {
						this._Rst00 = Rst00;
						this._Rst08 = Rst08;
						this._Rst10 = Rst10;
						this._Rst18 = Rst18;
						this._Rst20 = Rst20;
						this._Rst28 = Rst28;
						this._Rst30 = Rst30;
						this._Rst38 = Rst38;
						this._VBlank = VBlank;
						this._LCDCStatus = LCDCStatus;
						this._Timer = Timer;
						this._Serial = Serial;
						this._Joypad = Joypad;
					}

					public Boolean Compare(Vectors Check) {
						if ((Check._Rst00 == Vectors.Default ? true : this._Rst00 == Check._Rst00) == true) {
							if ((Check._Rst08 == Vectors.Default ? true : this._Rst08 == Check._Rst08) == true) {
								if ((Check._Rst10 == Vectors.Default ? true : this._Rst10 == Check._Rst10) == true) {
									if ((Check._Rst18 == Vectors.Default ? true : this._Rst18 == Check._Rst18) == true) {
										if ((Check._Rst20 == Vectors.Default ? true : this._Rst20 == Check._Rst20) == true) {
											if ((Check._Rst28 == Vectors.Default ? true : this._Rst28 == Check._Rst28) == true) {
												if ((Check._Rst30 == Vectors.Default ? true : this._Rst30 == Check._Rst30) == true) {
													if ((Check._Rst38 == Vectors.Default ? true : this._Rst38 == Check._Rst38) == true) {
														if ((Check._VBlank == Vectors.Default ? true : this._VBlank == Check._VBlank) == true) {
															if ((Check._LCDCStatus == Vectors.Default ? true : this._LCDCStatus == Check._LCDCStatus) == true) {
																if ((Check._Timer == Vectors.Default ? true : this._Timer == Check._Timer) == true) {
																	if ((Check._Serial == Vectors.Default ? true : this._Serial == Check._Serial) == true) {
																		if ((Check._Joypad == Vectors.Default ? true : this._Joypad == Check._Joypad) == true) {
																			return (true);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}

						return (false);
					}
				}
			}
		}
		public class TileCollection {
			public const Int32 TilesetWidth = 16;
			public const Int32 TilesetHeight = 24;
			public const Int32 TileWidth = 8;
			public const Int32 TileHeight = 8;

			private UInt32[][] Palette = new UInt32[8][];
			/// <summary>
			/// A 128x192 ARGB pixel buffer: 16x24 tiles of 8x8.
			/// </summary>
			private UInt32[] _GraphicsBuffer = new UInt32[TilesetWidth * TileWidth * TilesetHeight * TileHeight];
			private System.Drawing.Bitmap _TilesetBitmap;
			public UInt32[] GraphicsBuffer {
				get {
					return (this._GraphicsBuffer);
				}
			}
			public Byte BGPaletteRegister {
				get {
					return _BGPaletteRegister;
				}
				set {
					_BGPaletteRegister = value;
				}
			}
			Byte[] _DataSource;
			/// <summary>
			/// Maps the four 2-bit pixel values to palette entries. 0xE4 picks entries 0,1,2,3 for
			/// values 0..3.
			/// </summary>
			Byte _BGPaletteRegister = 0xE4;

			public Int32 TotalTilesLoaded {
				get {
					if (this._DataSource != null) {
						// Divides by TilesetWidth (16), which equals the 16 bytes one tile needs.
						return (this._DataSource.Length / TilesetWidth);
					}

					return (-1);
				}
			}

			public TileCollection(Byte[] DataSource = null) {
				this._DataSource = DataSource;
				// The buffer starts as opaque red until tiles are loaded.
				this._GraphicsBuffer.Init(0xFFFF0000);

				for (Int32 c = 0; c < Palette.Length; c++) {
					this.Palette[c] = new[] { 0xFFF8F8F8, 0xFFA8A8A8, 0xFF606060, 0xFF000000 };
				}
			}

			public void LoadPalette(Byte[] Source, UInt32 Address) {
				for (Int32 i = 0; i < Palette.Length; i++) {
					for (Int32 j = 0; j < 4; j++) {
						// Reads 8 palettes of 4 little-endian 15-bit colours (64 bytes). Each
						// 5-bit channel is shifted left by 3 and placed as red, green and blue in
						// ARGB.
						UInt16 Colour = (UInt16)((Source[Address + 1] << 8) | Source[Address]);
						this.Palette[i][j] = 0xFF000000;
						this.Palette[i][j] |= (UInt32)(((Colour & 0x1F) << 3) << (2 * 8));
						this.Palette[i][j] |= (UInt32)((((Colour >> 8) & 3) << 6) | (((Colour & 224) >> 2))) << (1 * 8);
						this.Palette[i][j] |= (UInt32)((((Colour >> 8) & 124) >> 2) << 3);
						Address += 2;
					}
				}
			}

			private Byte ReadByte(Byte[] Source, ref UInt32 Address) {
				return (Source[Address++]);
			}

			public void DecompressGSC(Byte[] Source, UInt32 Address, UInt32 ByteCount) {
				List<Byte> Destination = new List<Byte>();

				do {
					Byte Next = this.ReadByte(Source, ref Address);
					// When done, 0xFF terminates the data
					if (Next == 0xFF) {
						break;
					}

					Byte Cmd = (Byte)(Next & 224);
					Int32 Length = (Next & 31);
					do {
						switch (Cmd) {
							case 0x00: // Byte Copy
								for (int i = 0; i < Length + 1; i++) {
									Destination.Add(Source[Address++]);
								}

								break;
							case 0x20: // Byte Fill
								Byte Fill = this.ReadByte(Source, ref Address);
								for (int i = 0; i < Length + 1; i++) {
									Destination.Add(Fill);
								}

								break;
							case 0x40: // Word Fill
								Byte Fill1 = this.ReadByte(Source, ref Address);
								Byte Fill2 = this.ReadByte(Source, ref Address);
								Boolean AltFill = false;
								for (int i = 0; i < Length + 1; i++) {
									Destination.Add(AltFill ? Fill2 : Fill1);
									AltFill = !AltFill;
								}

								break;
							case 0x60: // Zero Fill
								for (int i = 0; i < Length + 1; i++) {
									Destination.Add(0x00);
								}

								break;
							case 0x80: // Sliding Window
								Byte Byte1 = this.ReadByte(Source, ref Address);
								Byte Byte2;
								if ((Byte1 & 128) == 0) {
									Byte2 = this.ReadByte(Source, ref Address);
									// A high bit of zero means an absolute 15-bit position in the
									// output, read big-endian. The +1 and -1 cancel, so the
									// position is Byte1<<8|Byte2.
									UInt32 Offset = (UInt32)(Byte1 << 8) + (UInt32)(Byte2 + 1);
									for (int i = 0; i < Length + 1; i++) {
										Destination.Add(Destination[(Int32)(Offset + i - 1)]);
									}
								}
								else {
									// A set high bit means a position counted back from the
									// current end: 0 repeats the last byte. The reads move along
									// with the growing output.
									Byte2 = (Byte)(Byte1 & 127);
									for (int i = 0; i < Length + 1; i++) {
										Destination.Add(Destination[Destination.Count - Byte2 - 1]);
									}
								}

								break;
							case 0xA0: // Sliding Window with Flip
								Byte1 = this.ReadByte(Source, ref Address);
								if ((Byte1 & 128) == 0) {
									Byte2 = this.ReadByte(Source, ref Address);
									UInt32 Offset = (UInt32)(Byte1 << 8) + (UInt32)(Byte2 + 1);
									for (int i = 0; i < Length + 1; i++) {
										Destination.Add(Reverse(Destination[(Int32)(Offset + i - 1)]));
									}
								}
								else {
									Byte2 = (Byte)(Byte1 & 127);
									for (int i = 0; i < Length + 1; i++) {
										Destination.Add(Reverse(Destination[Destination.Count - Byte2 - 1]));
									}
								}

								break;
							case 0xC0: // Sliding Window with Invert
								Byte1 = this.ReadByte(Source, ref Address);
								if ((Byte1 & 128) == 0) {
									Byte2 = this.ReadByte(Source, ref Address);
									UInt32 Offset = (UInt32)(Byte1 << 8) + (UInt32)(Byte2 + 1);
									for (int i = 0; i < Length + 1; i++) {
										// Reads backwards from the given position, one step lower
										// for each byte emitted.
										Destination.Add(Destination[(Int32)(Offset - i - 1)]);
									}
								}
								else {
									Byte2 = (Byte)(Byte1 & 127);
									Int32 Count = Destination.Count;
									for (int i = 0; i < Length + 1; i++) {
										Destination.Add(Destination[Count - Byte2 - i - 1]);
									}
								}

								break;
							case 0xE0: // Long Command
								// Bits 2-4 become the real command. The length grows to 10 bits,
								// for example 0xE5,0x10 gives Fill with length 0x110.
								Next = (Byte)((Next & 28) * 8);
								Cmd = (Byte)(Next & 224);

								Byte Byte3 = this.ReadByte(Source, ref Address);
								Length = ((Length & 3) << 8) + Byte3;

								// Runs the switch again with the new command. Every other case
								// leaves through the break after the switch.
								continue;
							default:
								throw new Exception(String.Format("Unknown decompression command 0x{0:X2}, address 0x{1:X8}", Cmd, Address));
						}

						break;
					} while (true);
				} while (true);

				// The decompressed bytes replace the tile source.
				this._DataSource = Destination.ToArray();
			}
			private Byte Reverse(Byte In) {
				Byte Out = 0;
				// Mirrors the bit order of a byte, so 0x01 becomes 0x80.
				for (Byte i = 0x80; i > 0; i >>= 1) {
					Out >>= 1;
					if ((In & i) != 0) {
						Out |= 128;
					}
				}

				return (Out);
			}

			public void LoadTiles(UInt32 SourceAddress, UInt32 Destination, Int32 Count = -1, Byte[] PalIndices = null) {
				if (_DataSource == null) {
					throw new ArgumentException("Source array is null");
				}

				if (Count == -1) {
					Count = (_DataSource.Length / TilesetWidth);
				}

				for (Int32 i = 0; i < Count; i++) {
					// Destination is a byte position in the tile sheet, at 16 bytes per tile.
					// Dividing by 0x10 gives the tile index used to pick a palette.
					Int32 PalNo = (PalIndices != null ? PalIndices[Destination / 0x10 + i] : 0);
					for (Int32 j = 0; j < TileHeight; j++) {
						// Bits 4-7 give the column and bits 8-12 the row, so tile 0x23 lands at
						// column 3, row 2.
						Int32 Y = ((Int32)((Destination + (i << 4)) >> 8) & 31) * TileHeight;
						Int32 X = ((Int32)((Destination + (i << 4)) >> 4) & 0xF) * TileWidth;

						UInt32 Source = (UInt32)(SourceAddress + (i << 4) + (j << 1));

						if ((Source + 1) >= (_DataSource.Length)) {
							throw new IndexOutOfRangeException("Source array index out of range");
						}

						for (Int32 k = 0; k < TileWidth; k++) {
							// Each row is two bytes. The first gives bit 0 of each pixel and the
							// second gives bit 1, most significant bit first for the leftmost
							// pixel.
							Byte LowBit = (Byte)((_DataSource[Source] & (0x80 >> k)) >> (7 - k));
							Byte HighBit = (Byte)((_DataSource[Source + 1] & (0x80 >> k)) >> (7 - k));

							UInt32 DestAddress = (UInt32)((((Y + j) * TilesetWidth) * TileWidth) + X + k);
							if (DestAddress >= _GraphicsBuffer.Length) {
								throw new IndexOutOfRangeException("Destination array index out of range");
							}

							switch ((HighBit << 1) + LowBit) {
								case 0: _GraphicsBuffer[DestAddress] = this.Palette[PalNo][(_BGPaletteRegister >> 0) & 0x03]; break;
								case 1: _GraphicsBuffer[DestAddress] = this.Palette[PalNo][(_BGPaletteRegister >> 2) & 0x03]; break;
								case 2: _GraphicsBuffer[DestAddress] = this.Palette[PalNo][(_BGPaletteRegister >> 4) & 0x03]; break;
								case 3: _GraphicsBuffer[DestAddress] = this.Palette[PalNo][(_BGPaletteRegister >> 6) & 0x03]; break;
							}
						}
					}
				}
			}

			public void CopyTile(UInt16 TileNumber, Int32 DstX, Int32 DstY, ref UInt32[] DestBuffer, Int32 DestWidth) {
				// There are 16 tiles per sheet row, so tile 0x23 is at column 3, row 2.
				Int32 X = TileNumber & 0x0F;
				Int32 Y = TileNumber >> 4;

				this.CopyTile(X, Y, DstX, DstY, ref DestBuffer, DestWidth);

				return;
			}

			public void CopyTile(Int32 SrcX, Int32 SrcY, Int32 DstX, Int32 DstY, ref UInt32[] DestBuffer, Int32 DestWidth) {
				UInt32 SrcIdx = (UInt32)(((SrcY * TileHeight) * (TilesetWidth * TileWidth)) + (SrcX * TileWidth));
				// DestWidth is measured in tiles, not pixels.
				UInt32 DstIdx = (UInt32)(((DstY * TileHeight) * (DestWidth * TileWidth)) + (DstX * TileWidth));
				this.CopyTile(SrcIdx, DstIdx, ref DestBuffer, DestWidth);

				return;
			}

			public void CopyTile(UInt32 SourceAddress, UInt32 DestAddress, ref UInt32[] DestBuffer, Int32 DestWidth) {
				for (Int32 ty = 0; ty < TileHeight; ty++) {
					for (Int32 tx = 0; tx < TileWidth; tx++) {
						DestBuffer[DestAddress + (ty * DestWidth * TileWidth) + tx] = _GraphicsBuffer[SourceAddress + (ty * TilesetWidth * TileWidth) + tx];
					}
				}
			}
			public System.Drawing.Bitmap TilesetBitmap {
				get {
					// Each read disposes the bitmap returned by the previous read and builds a new
					// one.
					if (_TilesetBitmap != null) {
						_TilesetBitmap.Dispose();
					}
					SelroRia.Drawing.GetBitmap(out _TilesetBitmap, this._GraphicsBuffer, TilesetWidth * TileWidth, TilesetHeight * TileHeight);
					return (_TilesetBitmap);
				}
			}
		}
	}
	public static class ArrayExtensions {
		public static void Init<T>(this T[] array, T defaultValue) {
			if (array == null) {
				return;
			}

			for (Int32 i = 0; i < array.Length; i++) {
				array[i] = defaultValue;
			}

			return;
		}

		public static void Fill<T>(this T[] array, T[] data) {
			if (array == null) {
				return;
			}

			for (Int32 i = 0; i < array.Length; i += data.Length) {
				for (Int32 j = 0; j < data.Length; j++) {
					try {
						array[i + j] = data[j];
					}
					catch {
						return;
					}
				}
			}

			return;
		}
	}
}
