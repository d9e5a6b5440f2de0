/*
 * Two LINQ to SQL entity classes that map rows of dbo.NFRecords and dbo.vNFRecordsCache onto typed
 * properties, with every nullable column surfacing as a Nullable value type or a string. NFRecord
 * is a change-tracked entity: each setter raises PropertyChanging before writing its backing field
 * and PropertyChanged after, so a DataContext can snapshot the original values and detect modified
 * rows. vNFRecordsCache has plain setters with no notifications and no primary key, so it can only
 * be materialized and read. When LINQ to SQL loads a row, it writes the private field named by
 * each Storage argument directly, so loaded data does not pass through the setters or raise
 * events.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.Data.Linq.Provider;

namespace Gallalin.NFC.WebRpt
{
	/// <summary>
	/// Entity for one row of dbo.NFRecords, keyed by the database-generated ID. All other columns
	/// are nullable, so a new instance starts with every value null except ID, which is 0. The
	/// setters all follow one pattern: compare, raise Changing, assign, raise Changed.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.NFRecords")]
	public class NFRecord : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared, immutable instance with an empty property name is passed with every
		/// PropertyChanging event, so no allocation happens per assignment. Handlers therefore
		/// cannot tell from the arguments which property is about to change; they learn only that
		/// this entity is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing field for the identity column; it stays 0 on a new object until an insert is
		/// submitted and the generated value is synced back.
		/// </summary>
		private int _ID;
		
		/// <summary>
		/// Holds the LogDate column; the property is named LogTime but the column name differs.
		/// </summary>
		private System.Nullable<System.DateTime> _LogTime;
		
		private System.Nullable<System.Guid> _ReceiverGUID;
		
		private string _DeviceIP;
		
		private string _DeviceID;
		
		/// <summary>
		/// Holds the DeviceDate column, again under a different property name.
		/// </summary>
		private System.Nullable<System.DateTime> _DeviceTime;
		
		private System.Nullable<int> _UnixSeconds;
		
		private string _IfDesc;
		
		private string _IfName;
		
		private string _SamplerName;
		
		private System.Nullable<int> _IfIn;
		
		private System.Nullable<int> _IfOut;
		
		private string _v4srcIP;
		
		private System.Nullable<int> _v4srcPort;
		
		private System.Nullable<int> _v4srcMskBits;
		
		private string _v4dstIP;
		
		private System.Nullable<int> _v4dstPort;
		
		private System.Nullable<int> _v4dstMskBits;
		
		private string _v4NextHopIP;
		
		/// <summary>
		/// The TinyInt columns (Protocol, Direction, TcpFlags, FwdStatus) use byte, so their values
		/// lie in 0..255 and can never be negative.
		/// </summary>
		private System.Nullable<byte> _Protocol;
		
		/// <summary>
		/// SmallInt maps to short, range -32768..32767.
		/// </summary>
		private System.Nullable<short> _IcmpType;
		
		private System.Nullable<byte> _Direction;
		
		private System.Nullable<byte> _TcpFlags;
		
		private System.Nullable<byte> _FwdStatus;
		
		private System.Nullable<int> _SrcAs;
		
		private System.Nullable<int> _SrcTos;
		
		private System.Nullable<int> _DstAs;
		
		private System.Nullable<int> _DstTos;
		
		/// <summary>
		/// BigInt columns use long, which is needed for counters such as byte totals that can
		/// exceed the Int range of about 2.1 billion.
		/// </summary>
		private System.Nullable<long> _FirstSwitched;
		
		private System.Nullable<long> _LastSwitched;
		
		private System.Nullable<long> _Flows;
		
		private System.Nullable<long> _InBytes;
		
		private System.Nullable<long> _InPackets;
		
		private System.Nullable<long> _OutBytes;
		
		private System.Nullable<long> _OutPackets;
		
		private string _Application;
		
		private System.Nullable<int> _RecordsAggregated;

		public NFRecord()
		{
		}
		
		/// <summary>
		/// IsDbGenerated together with the IDENTITY column means the database assigns the value;
		/// AutoSync.OnInsert copies the generated value back into _ID after SubmitChanges inserts
		/// the row. IsPrimaryKey makes this the identity LinqToSql uses to match objects to rows,
		/// so updates and deletes are addressed by it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// Assigning the value the property already holds raises no events, so the entity
				// is not reported as modified and no UPDATE is generated for it.
				if ((this._ID != value))
				{
					// Changing is raised before the field is written so a tracker can still read
					// the old value; Changed follows the write. Reversing these two steps would
					// hand the tracker the new value as the original.
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		/// <summary>
		/// Name="LogDate" tells LinqToSql that queries on LogTime must be translated against the
		/// LogDate column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LogDate", Storage="_LogTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> LogTime
		{
			get
			{
				return this._LogTime;
			}
			set
			{
				// The comparison is lifted over Nullable: null vs null counts as equal, while null
				// vs any date counts as a change, so clearing a set value does raise both events.
				if ((this._LogTime != value))
				{
					this.SendPropertyChanging();
					this._LogTime = value;
					this.SendPropertyChanged("LogTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReceiverGUID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> ReceiverGUID
		{
			get
			{
				return this._ReceiverGUID;
			}
			set
			{
				if ((this._ReceiverGUID != value))
				{
					this.SendPropertyChanging();
					this._ReceiverGUID = value;
					this.SendPropertyChanged("ReceiverGUID");
				}
			}
		}
		
		/// <summary>
		/// The length 64 appears only in the DbType text; nothing in this setter checks how long
		/// the assigned string is.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceIP", DbType="NVarChar(64)")]
		public string DeviceIP
		{
			get
			{
				return this._DeviceIP;
			}
			set
			{
				// String != compares values ordinally, so a change in letter case alone counts as
				// a change and marks the entity modified.
				if ((this._DeviceIP != value))
				{
					this.SendPropertyChanging();
					this._DeviceIP = value;
					this.SendPropertyChanged("DeviceIP");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceID", DbType="NVarChar(64)")]
		public string DeviceID
		{
			get
			{
				return this._DeviceID;
			}
			set
			{
				if ((this._DeviceID != value))
				{
					this.SendPropertyChanging();
					this._DeviceID = value;
					this.SendPropertyChanged("DeviceID");
				}
			}
		}
		
		/// <summary>
		/// Maps to the DeviceDate column under the property name DeviceTime, the same renaming that
		/// applies to LogTime.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DeviceDate", Storage="_DeviceTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> DeviceTime
		{
			get
			{
				return this._DeviceTime;
			}
			set
			{
				if ((this._DeviceTime != value))
				{
					this.SendPropertyChanging();
					this._DeviceTime = value;
					this.SendPropertyChanged("DeviceTime");
				}
			}
		}
		
		/// <summary>
		/// A 32-bit Int column; values above int.MaxValue cannot be stored here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UnixSeconds", DbType="Int")]
		public System.Nullable<int> UnixSeconds
		{
			get
			{
				return this._UnixSeconds;
			}
			set
			{
				if ((this._UnixSeconds != value))
				{
					this.SendPropertyChanging();
					this._UnixSeconds = value;
					this.SendPropertyChanged("UnixSeconds");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IfDesc", DbType="NVarChar(128)")]
		public string IfDesc
		{
			get
			{
				return this._IfDesc;
			}
			set
			{
				if ((this._IfDesc != value))
				{
					this.SendPropertyChanging();
					this._IfDesc = value;
					this.SendPropertyChanged("IfDesc");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IfName", DbType="NVarChar(128)")]
		public string IfName
		{
			get
			{
				return this._IfName;
			}
			set
			{
				if ((this._IfName != value))
				{
					this.SendPropertyChanging();
					this._IfName = value;
					this.SendPropertyChanged("IfName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SamplerName", DbType="NVarChar(128)")]
		public string SamplerName
		{
			get
			{
				return this._SamplerName;
			}
			set
			{
				if ((this._SamplerName != value))
				{
					this.SendPropertyChanging();
					this._SamplerName = value;
					this.SendPropertyChanged("SamplerName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IfIn", DbType="Int")]
		public System.Nullable<int> IfIn
		{
			get
			{
				return this._IfIn;
			}
			set
			{
				if ((this._IfIn != value))
				{
					this.SendPropertyChanging();
					this._IfIn = value;
					this.SendPropertyChanged("IfIn");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IfOut", DbType="Int")]
		public System.Nullable<int> IfOut
		{
			get
			{
				return this._IfOut;
			}
			set
			{
				if ((this._IfOut != value))
				{
					this.SendPropertyChanging();
					this._IfOut = value;
					this.SendPropertyChanged("IfOut");
				}
			}
		}
		
		/// <summary>
		/// The address is kept as text in an NVarChar(64) column; no address format is checked on
		/// assignment.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4srcIP", DbType="NVarChar(64)")]
		public string v4srcIP
		{
			get
			{
				return this._v4srcIP;
			}
			set
			{
				if ((this._v4srcIP != value))
				{
					this.SendPropertyChanging();
					this._v4srcIP = value;
					this.SendPropertyChanged("v4srcIP");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4srcPort", DbType="Int")]
		public System.Nullable<int> v4srcPort
		{
			get
			{
				return this._v4srcPort;
			}
			set
			{
				if ((this._v4srcPort != value))
				{
					this.SendPropertyChanging();
					this._v4srcPort = value;
					this.SendPropertyChanged("v4srcPort");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4srcMskBits", DbType="Int")]
		public System.Nullable<int> v4srcMskBits
		{
			get
			{
				return this._v4srcMskBits;
			}
			set
			{
				if ((this._v4srcMskBits != value))
				{
					this.SendPropertyChanging();
					this._v4srcMskBits = value;
					this.SendPropertyChanged("v4srcMskBits");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4dstIP", DbType="NVarChar(64)")]
		public string v4dstIP
		{
			get
			{
				return this._v4dstIP;
			}
			set
			{
				if ((this._v4dstIP != value))
				{
					this.SendPropertyChanging();
					this._v4dstIP = value;
					this.SendPropertyChanged("v4dstIP");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4dstPort", DbType="Int")]
		public System.Nullable<int> v4dstPort
		{
			get
			{
				return this._v4dstPort;
			}
			set
			{
				if ((this._v4dstPort != value))
				{
					this.SendPropertyChanging();
					this._v4dstPort = value;
					this.SendPropertyChanged("v4dstPort");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4dstMskBits", DbType="Int")]
		public System.Nullable<int> v4dstMskBits
		{
			get
			{
				return this._v4dstMskBits;
			}
			set
			{
				if ((this._v4dstMskBits != value))
				{
					this.SendPropertyChanging();
					this._v4dstMskBits = value;
					this.SendPropertyChanged("v4dstMskBits");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4NextHopIP", DbType="NVarChar(64)")]
		public string v4NextHopIP
		{
			get
			{
				return this._v4NextHopIP;
			}
			set
			{
				if ((this._v4NextHopIP != value))
				{
					this.SendPropertyChanging();
					this._v4NextHopIP = value;
					this.SendPropertyChanged("v4NextHopIP");
				}
			}
		}
		
		/// <summary>
		/// The database TinyInt surfaces as a nullable byte; null means the column held NULL, which
		/// is different from 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Protocol", DbType="TinyInt")]
		public System.Nullable<byte> Protocol
		{
			get
			{
				return this._Protocol;
			}
			set
			{
				if ((this._Protocol != value))
				{
					this.SendPropertyChanging();
					this._Protocol = value;
					this.SendPropertyChanged("Protocol");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IcmpType", DbType="SmallInt")]
		public System.Nullable<short> IcmpType
		{
			get
			{
				return this._IcmpType;
			}
			set
			{
				if ((this._IcmpType != value))
				{
					this.SendPropertyChanging();
					this._IcmpType = value;
					this.SendPropertyChanged("IcmpType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Direction", DbType="TinyInt")]
		public System.Nullable<byte> Direction
		{
			get
			{
				return this._Direction;
			}
			set
			{
				if ((this._Direction != value))
				{
					this.SendPropertyChanging();
					this._Direction = value;
					this.SendPropertyChanged("Direction");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TcpFlags", DbType="TinyInt")]
		public System.Nullable<byte> TcpFlags
		{
			get
			{
				return this._TcpFlags;
			}
			set
			{
				if ((this._TcpFlags != value))
				{
					this.SendPropertyChanging();
					this._TcpFlags = value;
					this.SendPropertyChanged("TcpFlags");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FwdStatus", DbType="TinyInt")]
		public System.Nullable<byte> FwdStatus
		{
			get
			{
				return this._FwdStatus;
			}
			set
			{
				if ((this._FwdStatus != value))
				{
					this.SendPropertyChanging();
					this._FwdStatus = value;
					this.SendPropertyChanged("FwdStatus");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SrcAs", DbType="Int")]
		public System.Nullable<int> SrcAs
		{
			get
			{
				return this._SrcAs;
			}
			set
			{
				if ((this._SrcAs != value))
				{
					this.SendPropertyChanging();
					this._SrcAs = value;
					this.SendPropertyChanged("SrcAs");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SrcTos", DbType="Int")]
		public System.Nullable<int> SrcTos
		{
			get
			{
				return this._SrcTos;
			}
			set
			{
				if ((this._SrcTos != value))
				{
					this.SendPropertyChanging();
					this._SrcTos = value;
					this.SendPropertyChanged("SrcTos");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DstAs", DbType="Int")]
		public System.Nullable<int> DstAs
		{
			get
			{
				return this._DstAs;
			}
			set
			{
				if ((this._DstAs != value))
				{
					this.SendPropertyChanging();
					this._DstAs = value;
					this.SendPropertyChanged("DstAs");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DstTos", DbType="Int")]
		public System.Nullable<int> DstTos
		{
			get
			{
				return this._DstTos;
			}
			set
			{
				if ((this._DstTos != value))
				{
					this.SendPropertyChanging();
					this._DstTos = value;
					this.SendPropertyChanged("DstTos");
				}
			}
		}
		
		/// <summary>
		/// FirstSwitched and LastSwitched are raw 64-bit integers; no conversion to DateTime
		/// happens in this class.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstSwitched", DbType="BigInt")]
		public System.Nullable<long> FirstSwitched
		{
			get
			{
				return this._FirstSwitched;
			}
			set
			{
				if ((this._FirstSwitched != value))
				{
					this.SendPropertyChanging();
					this._FirstSwitched = value;
					this.SendPropertyChanged("FirstSwitched");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastSwitched", DbType="BigInt")]
		public System.Nullable<long> LastSwitched
		{
			get
			{
				return this._LastSwitched;
			}
			set
			{
				if ((this._LastSwitched != value))
				{
					this.SendPropertyChanging();
					this._LastSwitched = value;
					this.SendPropertyChanged("LastSwitched");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Flows", DbType="BigInt")]
		public System.Nullable<long> Flows
		{
			get
			{
				return this._Flows;
			}
			set
			{
				if ((this._Flows != value))
				{
					this.SendPropertyChanging();
					this._Flows = value;
					this.SendPropertyChanged("Flows");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InBytes", DbType="BigInt")]
		public System.Nullable<long> InBytes
		{
			get
			{
				return this._InBytes;
			}
			set
			{
				if ((this._InBytes != value))
				{
					this.SendPropertyChanging();
					this._InBytes = value;
					this.SendPropertyChanged("InBytes");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InPackets", DbType="BigInt")]
		public System.Nullable<long> InPackets
		{
			get
			{
				return this._InPackets;
			}
			set
			{
				if ((this._InPackets != value))
				{
					this.SendPropertyChanging();
					this._InPackets = value;
					this.SendPropertyChanged("InPackets");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OutBytes", DbType="BigInt")]
		public System.Nullable<long> OutBytes
		{
			get
			{
				return this._OutBytes;
			}
			set
			{
				if ((this._OutBytes != value))
				{
					this.SendPropertyChanging();
					this._OutBytes = value;
					this.SendPropertyChanged("OutBytes");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OutPackets", DbType="BigInt")]
		public System.Nullable<long> OutPackets
		{
			get
			{
				return this._OutPackets;
			}
			set
			{
				if ((this._OutPackets != value))
				{
					this.SendPropertyChanging();
					this._OutPackets = value;
					this.SendPropertyChanged("OutPackets");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Application", DbType="NVarChar(128)")]
		public string Application
		{
			get
			{
				return this._Application;
			}
			set
			{
				if ((this._Application != value))
				{
					this.SendPropertyChanging();
					this._Application = value;
					this.SendPropertyChanged("Application");
				}
			}
		}
		
		/// <summary>
		/// The last mapped column of the table; like the others it raises both events only when its
		/// value actually changes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecordsAggregated", DbType="Int")]
		public System.Nullable<int> RecordsAggregated
		{
			get
			{
				return this._RecordsAggregated;
			}
			set
			{
				if ((this._RecordsAggregated != value))
				{
					this.SendPropertyChanging();
					this._RecordsAggregated = value;
					this.SendPropertyChanged("RecordsAggregated");
				}
			}
		}
		
		/// <summary>
		/// Raised by SendPropertyChanging with the shared empty-name arguments; a DataContext
		/// tracking this object subscribes to it.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised with the concrete property name, so data binding or other listeners can tell
		/// which value changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so a derived class can add behavior; it does nothing when no handler is
		/// attached, so an object that is not being tracked just assigns its fields.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Allocates new arguments for each notification. The names passed in are string literals
		/// in the setters, so renaming a property without updating its literal makes listeners see
		/// the old name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	/// <summary>
	/// Read-only mapping of dbo.vNFRecordsCache, which carries a subset of the NFRecords columns
	/// plus CountBig. Without a primary key or change notifications, the DataContext cannot address
	/// individual rows, so instances are only materialized and read, not submitted back.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vNFRecordsCache")]
	public class vNFRecordsCache
	{
		
		/// <summary>
		/// These fields are set by LinqToSql through Storage during materialization, or by the
		/// setters below, which fire no events.
		/// </summary>
		private System.Nullable<System.DateTime> _LogDate;
		
		private System.Nullable<System.DateTime> _DeviceDate;
		
		private string _DeviceIP;
		
		private string _DeviceID;
		
		private System.Nullable<int> _IFIN;
		
		private System.Nullable<int> _IFOUT;
		
		private System.Nullable<byte> _Direction;
		
		private string _v4srcIP;
		
		private System.Nullable<int> _v4srcMskBits;
		
		private string _v4dstIP;
		
		private System.Nullable<int> _v4dstMskBits;
		
		private string _v4NextHopIP;
		
		private System.Nullable<byte> _Protocol;
		
		private string _Application;
		
		private System.Nullable<long> _InBytes;
		
		private System.Nullable<long> _InPackets;
		
		/// <summary>
		/// Holds the CountBig column, which has no counterpart in NFRecord.
		/// </summary>
		private System.Nullable<long> _CountBig;
		
		/// <summary>
		/// All fields start null; a row read from the view fills in each mapped column.
		/// </summary>
		public vNFRecordsCache()
		{
		}
		
		/// <summary>
		/// The view exposes LogDate and DeviceDate, the columns NFRecord's LogTime and DeviceTime
		/// map to.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LogDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> LogDate
		{
			get
			{
				return this._LogDate;
			}
			set
			{
				// The equality check mirrors NFRecord's setters, but since no events follow, it
				// only skips redundant writes and has no effect that can be seen from outside.
				if ((this._LogDate != value))
				{
					this._LogDate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> DeviceDate
		{
			get
			{
				return this._DeviceDate;
			}
			set
			{
				if ((this._DeviceDate != value))
				{
					this._DeviceDate = value;
				}
			}
		}
		
		/// <summary>
		/// Declared VarChar(64) here, whereas NFRecord declares DeviceIP as NVarChar(64); both map
		/// to a .NET string.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceIP", DbType="VarChar(64)")]
		public string DeviceIP
		{
			get
			{
				return this._DeviceIP;
			}
			set
			{
				if ((this._DeviceIP != value))
				{
					this._DeviceIP = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceID", DbType="VarChar(64)")]
		public string DeviceID
		{
			get
			{
				return this._DeviceID;
			}
			set
			{
				if ((this._DeviceID != value))
				{
					this._DeviceID = value;
				}
			}
		}
		
		/// <summary>
		/// Named IFIN in upper case here, while NFRecord uses IfIn; code that copies or compares
		/// between the two types has to map these names by hand.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IFIN", DbType="Int")]
		public System.Nullable<int> IFIN
		{
			get
			{
				return this._IFIN;
			}
			set
			{
				if ((this._IFIN != value))
				{
					this._IFIN = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IFOUT", DbType="Int")]
		public System.Nullable<int> IFOUT
		{
			get
			{
				return this._IFOUT;
			}
			set
			{
				if ((this._IFOUT != value))
				{
					this._IFOUT = value;
				}
			}
		}
		
		/// <summary>
		/// Same TinyInt-to-byte mapping as NFRecord.Direction, so values lie in 0..255 or are null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Direction", DbType="TinyInt")]
		public System.Nullable<byte> Direction
		{
			get
			{
				return this._Direction;
			}
			set
			{
				if ((this._Direction != value))
				{
					this._Direction = value;
				}
			}
		}
		
		/// <summary>
		/// Text address column, declared VarChar(64) in the view as opposed to NVarChar(64) in the
		/// table mapping.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4srcIP", DbType="VarChar(64)")]
		public string v4srcIP
		{
			get
			{
				return this._v4srcIP;
			}
			set
			{
				if ((this._v4srcIP != value))
				{
					this._v4srcIP = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4srcMskBits", DbType="Int")]
		public System.Nullable<int> v4srcMskBits
		{
			get
			{
				return this._v4srcMskBits;
			}
			set
			{
				if ((this._v4srcMskBits != value))
				{
					this._v4srcMskBits = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4dstIP", DbType="VarChar(64)")]
		public string v4dstIP
		{
			get
			{
				return this._v4dstIP;
			}
			set
			{
				if ((this._v4dstIP != value))
				{
					this._v4dstIP = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4dstMskBits", DbType="Int")]
		public System.Nullable<int> v4dstMskBits
		{
			get
			{
				return this._v4dstMskBits;
			}
			set
			{
				if ((this._v4dstMskBits != value))
				{
					this._v4dstMskBits = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_v4NextHopIP", DbType="VarChar(64)")]
		public string v4NextHopIP
		{
			get
			{
				return this._v4NextHopIP;
			}
			set
			{
				if ((this._v4NextHopIP != value))
				{
					this._v4NextHopIP = value;
				}
			}
		}
		
		/// <summary>
		/// Nullable byte for a TinyInt column, matching NFRecord.Protocol.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Protocol", DbType="TinyInt")]
		public System.Nullable<byte> Protocol
		{
			get
			{
				return this._Protocol;
			}
			set
			{
				if ((this._Protocol != value))
				{
					this._Protocol = value;
				}
			}
		}
		
		/// <summary>
		/// Declared NVarChar(128), the same as NFRecord.Application.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Application", DbType="NVarChar(128)")]
		public string Application
		{
			get
			{
				return this._Application;
			}
			set
			{
				if ((this._Application != value))
				{
					this._Application = value;
				}
			}
		}
		
		/// <summary>
		/// The view exposes only the inbound byte and packet counters; there are no outbound
		/// counterparts in this class.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InBytes", DbType="BigInt")]
		public System.Nullable<long> InBytes
		{
			get
			{
				return this._InBytes;
			}
			set
			{
				if ((this._InBytes != value))
				{
					this._InBytes = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InPackets", DbType="BigInt")]
		public System.Nullable<long> InPackets
		{
			get
			{
				return this._InPackets;
			}
			set
			{
				if ((this._InPackets != value))
				{
					this._InPackets = value;
				}
			}
		}
		
		/// <summary>
		/// BigInt column exposed as a nullable long; like every other property here it is read-only
		/// in practice, since no change tracking exists for this type.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountBig", DbType="BigInt")]
		public System.Nullable<long> CountBig
		{
			get
			{
				return this._CountBig;
			}
			set
			{
				if ((this._CountBig != value))
				{
					this._CountBig = value;
				}
			}
		}
	}
}
#pragma warning restore 1591
