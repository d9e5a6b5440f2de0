/*
 * Maps each row of the dbo.vNFRecordsCache_DVCS database object onto one object for LINQ to SQL,
 * with one nullable property per column. Because each ColumnAttribute names a private field
 * through Storage, LINQ to SQL fills those fields directly when it reads rows. The setters
 * therefore run only when other code assigns values. No property is marked as a primary key, and
 * nothing raises change notifications.
 */
namespace Gallalin.NFC.WebRpt {
	using System.Data.Linq.Mapping;

	[global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.vNFRecordsCache_DVCS")]
	public partial class vNFRecordsCache_DVC {

		/// <summary>
		/// Each Storage string in the ColumnAttributes names one of these fields. Renaming a field
		/// without updating its attribute string breaks the mapping, and the error appears only
		/// when a query runs.
		/// </summary>
		private System.Nullable<System.DateTime> _LogDate;

		private System.Nullable<System.DateTime> _DeviceDate;

		private string _DeviceIP;

		private string _DeviceID;

		private System.Nullable<int> _IFIN;

		private System.Nullable<int> _IFOUT;

		private System.Nullable<byte> _Direction;

		private System.Nullable<long> _InBytes;

		private System.Nullable<long> _InPackets;

		private System.Nullable<long> _CountBig;

		/// <summary>
		/// LINQ to SQL needs a parameterless constructor to create an object for each row it reads.
		/// </summary>
		public vNFRecordsCache_DVC() {
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LogDate", DbType = "DateTime")]
		public System.Nullable<System.DateTime> LogDate {
			get {
				return this._LogDate;
			}
			set {
				// The lifted != on Nullable<T> treats two nulls as equal, so assigning null over
				// null, or the same date again, skips the store.
				if ((this._LogDate != value)) {
					this._LogDate = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeviceDate", DbType = "DateTime")]
		public System.Nullable<System.DateTime> DeviceDate {
			get {
				return this._DeviceDate;
			}
			set {
				if ((this._DeviceDate != value)) {
					this._DeviceDate = value;
				}
			}
		}

		/// <summary>
		/// The setter does not enforce the declared VarChar(64) length, so any string length is
		/// accepted in memory.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeviceIP", DbType = "VarChar(64)")]
		public string DeviceIP {
			get {
				return this._DeviceIP;
			}
			set {
				if ((this._DeviceIP != value)) {
					this._DeviceIP = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeviceID", DbType = "VarChar(64)")]
		public string DeviceID {
			get {
				return this._DeviceID;
			}
			set {
				if ((this._DeviceID != value)) {
					this._DeviceID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IFIN", DbType = "Int")]
		public System.Nullable<int> IFIN {
			get {
				return this._IFIN;
			}
			set {
				if ((this._IFIN != value)) {
					this._IFIN = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IFOUT", DbType = "Int")]
		public System.Nullable<int> IFOUT {
			get {
				return this._IFOUT;
			}
			set {
				if ((this._IFOUT != value)) {
					this._IFOUT = value;
				}
			}
		}

		/// <summary>
		/// TinyInt maps to byte, so a stored value is 0 to 255, and a database null stays null
		/// rather than becoming 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Direction", DbType = "TinyInt")]
		public System.Nullable<byte> Direction {
			get {
				return this._Direction;
			}
			set {
				if ((this._Direction != value)) {
					this._Direction = value;
				}
			}
		}

		/// <summary>
		/// Sums over these BigInt properties use lifted arithmetic, so a null operand makes the
		/// result null. For example, 5 + null yields null, not 5, unless callers substitute a value
		/// with ?? 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_InBytes", DbType = "BigInt")]
		public System.Nullable<long> InBytes {
			get {
				return this._InBytes;
			}
			set {
				if ((this._InBytes != value)) {
					this._InBytes = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_InPackets", DbType = "BigInt")]
		public System.Nullable<long> InPackets {
			get {
				return this._InPackets;
			}
			set {
				if ((this._InPackets != value)) {
					this._InPackets = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CountBig", DbType = "BigInt")]
		public System.Nullable<long> CountBig {
			get {
				return this._CountBig;
			}
			set {
				if ((this._CountBig != value)) {
					this._CountBig = value;
				}
			}
		}
	}
}
