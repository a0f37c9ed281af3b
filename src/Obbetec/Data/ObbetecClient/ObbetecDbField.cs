namespace Obbetec.Data.ObbetecClient
{
	using System;

	/// <summary>
	/// Class that represents a field (a column of data)
	/// </summary>
	public class ObbetecDbField
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecDbField"/> class.
		/// </summary>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="obbetecDataType">Type of the data.</param>
		/// <param name="_col_id">The col_id value.</param>
		/// <param name="_vtype">The vtype value.</param>
		/// <param name="_table_id">The table_id value.</param>
		public ObbetecDbField(string fieldName, ObbetecDbType obbetecDataType, short _col_id, short _vtype, ulong _table_id)
		{
			// col_id, vtype and table_id are stored as given. vtype is a bit set that
			// IsPrimaryKey, IsPartitionField and Visible read.
			col_id = _col_id;
			vtype = _vtype;
			table_id = _table_id;

			this.fieldName = fieldName;
			this.obbetecDataType = obbetecDataType;
			// A new field counts as null until IsNull is set to false, even if a Value is
			// assigned.
			isNull = true;
			isDefault = false;
			isNullable = false;

			// An unmapped Obbetec type throws UnsupportedDataType, so the field cannot be
			// constructed with it.
			dataType = SystemTypeFromObbetecDataType(obbetecDataType);
		}
		
		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		/// <value>The name of the field.</value>
		public string FieldName
		{
			get
			{
				return fieldName;
			}
		}
		
		/// <summary>
		/// Gets or sets the base name of the field.
		/// </summary>
		/// <value>The base name.</value>
		public string BaseName
		{
			get
			{
				return baseName;
			}
			set
			{
				baseName = value;
			}
		}
		
		/// <summary>
		/// Gets the name of the data type.
		/// </summary>
		/// <value>The name of the data type.</value>
		public string DataTypeName
		{
			get
			{
				return dataType.FullName; 
			}
		}
		
		/// <summary>
		/// Gets the type of the data.
		/// </summary>
		/// <value>The type of the data.</value>
		public Type FieldType
		{
			get
			{
				return dataType;
			}
		}
		
		/// <summary>
		/// Gets or sets the type of the obbetec.
		/// </summary>
		/// <value>The type of the obbetec.</value>
		public ObbetecDbType FieldObbetecType
		{
			get
			{
				return obbetecDataType;
			}
			set
			{
				obbetecDataType = value;
				// This keeps FieldType in step with the Obbetec type. For an unmapped type it
				// throws after obbetecDataType has already been changed.
				dataType = SystemTypeFromObbetecDataType(value);
			}
		}

		/// <summary>
		/// Gets or sets the object value for the field.
		/// </summary>
		/// <value>The value.</value>
		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the field value is null.
		/// </summary>
		/// <value><c>true</c> if this instance is null; otherwise, <c>false</c>.</value>
		public bool IsNull
		{
			get
			{
				return isNull;
			}
			set
			{
				isNull = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this instance is nullable.
		/// </summary>
		/// <value><c>true</c> if this instance is nullable; otherwise, <c>false</c>.</value>
		public bool IsNullable
		{
			get
			{
				return isNullable;
			}
			set
			{
				isNullable = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the size of the field.
		/// </summary>
		/// <value>The size of the field.</value>
		public int FieldSize
		{
			get
			{
				return fieldSize;
			}
			set
			{
				fieldSize = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this instance is the default field.
		/// </summary>
		/// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
			set
			{
				isDefault = value;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this field is the primary key for the table.
		/// </summary>
		/// <value><c>true</c> if this instance is primary key; otherwise, <c>false</c>.</value>
		public bool IsPrimaryKey
		{
			get
			{
				// Tests bit 2 (value 4) of vtype. Example: vtype 6 gives 6 >> 2 = 1, so the field
				// is a primary key; vtype 3 gives 0.
				return ((vtype >> 2) & 1) != 0;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is the partitioning field for the table.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is partition field; otherwise, <c>false</c>.
		/// </value>
		public bool IsPartitionField
		{
			get
			{
				// Tests bit 3 (value 8) of vtype. Example: vtype 12 gives 12 >> 3 = 1, so it is
				// the partition field.
				return ((vtype >> 3) & 1) != 0;
			}
		}
		
		/// <summary>
		/// Gets the col_id value
		/// </summary>
		/// <value>The ordinal.</value>
		public short Ordinal
		{
			get
			{
				return col_id;
			}
		}
		
		/// <summary>
		/// Gets the table_id value
		/// </summary>
		/// <value>The table ordinal.</value>
		public ulong TableOrdinal
		{
			get
			{
				return table_id;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the field is visible.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public bool Visible
		{
			get
			{
				// The field is visible when bit 1 (value 2) is clear. Example: vtype 4 is visible,
				// vtype 6 is not.
				return (vtype & 2) == 0;
			}
		}
		
		/// <summary>
		/// Returns the Microsoft .NET System.Type variable of the given obbetec data type
		/// </summary>
		/// <param name="_obbetecDataType">The _obbetec data type.</param>
		/// <returns></returns>
		public static Type SystemTypeFromObbetecDataType(ObbetecDbType _obbetecDataType)
		{
			switch(_obbetecDataType)
			{
				case ObbetecDbType.SmallInt: return typeof(System.Int16);
				case ObbetecDbType.Int: return typeof(System.Int32);
				case ObbetecDbType.Float: return typeof(System.Single);
				case ObbetecDbType.Double: return typeof(System.Double);
				case ObbetecDbType.VarChar: return typeof(System.String);
				case ObbetecDbType.DateTime: return typeof(System.DateTime);
				case ObbetecDbType.NVarChar: return typeof(System.String);
				// UniqueIdentifier surfaces as Int64. Only the Guid type maps to System.Guid.
				case ObbetecDbType.UniqueIdentifier: return typeof(System.Int64);
				case ObbetecDbType.Guid: return typeof(System.Guid);
				case ObbetecDbType.BigInt: return typeof(System.Int64);
				// DateTimeOffset and TimeStamp values are exposed as strings.
				case ObbetecDbType.DateTimeOffset: return typeof(System.String);
				case ObbetecDbType.Null: return typeof(System.DBNull);
				// Blob reports System.Array rather than byte[], so DataTypeName returns
				// "System.Array".
				case ObbetecDbType.Blob: return typeof(System.Array);
				case ObbetecDbType.TimeStamp: return typeof(System.String);
				default:		
					throw new UnsupportedDataType();
			}
		}
		
		private string fieldName;
		private string baseName;
		private ObbetecDbType obbetecDataType;
		private Type dataType;
		private object value;
		private bool isNull;
		private bool isNullable;
		private bool isDefault;
		private int fieldSize;
		private short col_id;
		private short vtype;
		private ulong table_id;
	}
}
