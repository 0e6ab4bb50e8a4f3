using System;

namespace SelroRia {
	/// <summary>
	/// Holds a private copy of Length bytes taken from OriginalAddress in a larger buffer, and
	/// tracks whether any byte was changed through the indexer.
	/// </summary>
	public class DataBlock {
		private Byte[] _Data = null;
		private Boolean _HasChanged = false;

		private UInt32 _OriginalAddress = 0;

		public enum AccessResult {
			ReadError = -3,
			WriteError = -2,
			WasUnchanged = -1,
			OK = 0
		}

		public Byte this[UInt32 i] {
			get {
				return (this._Data[i]);
			}
			set {
				this._Data[i] = value;
				this._HasChanged = true;
			}
		}

		public UInt16 GetUInt16(UInt32 Address) {
			return Binary.Read16(this._Data, Address);
		}

		public DataBlock(Byte[] OriginalBuffer, UInt32 Address, Int32 Length) {
			this._OriginalAddress = Address;
			this._Data = new Byte[Length];

			if (this.Reload(OriginalBuffer) != DataBlock.AccessResult.OK) {
				throw new ArgumentException("Buffer is null or too short for the block");
			}

			return;
		}

		public DataBlock.AccessResult Reload(Byte[] OriginalBuffer) {
			if (OriginalBuffer == null) {
				return (DataBlock.AccessResult.ReadError);
			}
			if ((this._OriginalAddress + this._Data.Length) > OriginalBuffer.Length) {
				return (DataBlock.AccessResult.ReadError);
			}

			Buffer.BlockCopy(OriginalBuffer, (Int32)this._OriginalAddress, this._Data, 0, this._Data.Length);
			this._HasChanged = false;

			return (DataBlock.AccessResult.OK);
		}

		public DataBlock.AccessResult WriteBack(Byte[] OriginalBuffer) {
			// An unchanged block is never copied back, so the caller's buffer is left alone. The
			// changed flag is cleared after a successful write.
			if (this._HasChanged == false) {
				return (DataBlock.AccessResult.WasUnchanged);
			}

			if (OriginalBuffer == null) {
				return (DataBlock.AccessResult.WriteError);
			}
			if ((this._OriginalAddress + this._Data.Length) > OriginalBuffer.Length) {
				return (DataBlock.AccessResult.WriteError);
			}

			Buffer.BlockCopy(this._Data, 0, OriginalBuffer, (Int32)this._OriginalAddress, this._Data.Length);
			this._HasChanged = false;

			return (DataBlock.AccessResult.OK);
		}
	}
}
