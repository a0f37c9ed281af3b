namespace Obbetec.Data.ObbetecClient
{
	using System;
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Collects elements of information necessary to represent something resembling
	/// a procedure argument.
	/// </summary>
	public class ObbetecParameter : DbParameter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecParameter"/> class
		/// that contains all necessary parameter information.
		/// </summary>
		/// <param name="name">the parameter name</param>
		/// <param name="obbetecType">the Obbetec type being passed</param>
		/// <param name="size">the size needed for string, binary, and/or variable length types</param>
		/// <param name="direction">IN = Input parameter
		/// OUT = output parameter</param>
		/// <param name="isNullable">whether the parameter is nullable</param>
		/// <param name="precision">the precision for numeric types</param>
		/// <param name="scale">No longer used</param>
		/// <param name="srcColumn">the name of the source column</param>
		/// <param name="srcVersion">the version of the source row</param>
		/// <param name="value"></param>
		public ObbetecParameter(string name, ObbetecDbType obbetecType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string  srcColumn, DataRowVersion srcVersion, object value)
		{
			// Defaults are set first, then the supplied values overwrite them.
			InternalConstruction(name, obbetecType);

			_size = size;
			_direction = direction;
			_originalDirection = direction;
			_isNullable = isNullable;
			_precision = precision;
			_scale = scale;
			_srcColumn = srcColumn;
			_srcVersion = srcVersion;

			// Value is set last through its property, so the type is inferred only when
			// obbetecType is Null.
			Value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecParameter"/> class
		/// that contains the name, Type and size of the parameter.
		/// </summary>
		/// <param name="name">the parameter name</param>
		/// <param name="obbetecType">the Obbetec type being passed</param>
		/// <param name="size">the maximum size needed for a string, binary and/or variable length type</param>
		/// <param name="srcColumn">the name of the source column</param>
		public ObbetecParameter(string name, ObbetecDbType obbetecType, int size, string srcColumn)
		{
			InternalConstruction(name, obbetecType);
			_size = size;
			_srcColumn = srcColumn;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecParameter"/> class
		/// that contains the name, Type and size of the parameter.
		/// </summary>
		/// <param name="name">the parameter name</param>
		/// <param name="obbetecType">the Obbetec type being passed</param>
		/// <param name="size">the maximum size needed for a string, binary and/or variable length type</param>
		public ObbetecParameter(string name, ObbetecDbType obbetecType, int size)
		{
			InternalConstruction(name, obbetecType);
			_size = size;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecParameter"/> class.
		/// </summary>
		/// <param name="name">the parameter name</param>
		/// <param name="value">the parameter value</param>
		public ObbetecParameter(string name, object value)
		{
			// The Null type lets the Value setter infer the type from the value.
			InternalConstruction(name, ObbetecDbType.Null);
			Value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecParameter"/> class
		/// that contains the name and ObbetecDbType
		/// </summary>
		/// <param name="name">the parameter name</param>
		/// <param name="obbetecType">the Obbetec type for the parameter</param>
		public ObbetecParameter(string name, ObbetecDbType obbetecType)
		{
			InternalConstruction(name, obbetecType);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecParameter"/> class.
		/// </summary>
		public ObbetecParameter()
		{
			InternalConstruction(string.Empty, ObbetecDbType.Null);
		}

		/// <summary>
		/// Settor for the Obbetec data type
		/// </summary>
		public ObbetecDbType ObbetecType
		{
			get
			{
				return _obbetecType;
			}
			set
			{
				_obbetecType = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the type of the db.
		/// </summary>
		/// <value>The type of the db.</value>
		public override DbType DbType
		{
			get
			{
				return _dbType;
			}
			set
			{
				_dbType = value;
				// Setting DbType overwrites ObbetecType. Unsigned types map to the signed type of
				// the same width. An unsupported DbType throws ServerException after _dbType has
				// already been stored.
				switch (value)
				{
					case DbType.AnsiString:
						_obbetecType = ObbetecDbType.VarChar;
						break;
					case DbType.Byte:
						// DbType.Byte maps to Blob rather than to a single-byte type.
						_obbetecType = ObbetecDbType.Blob;
						break;
					case DbType.DateTime:
						_obbetecType = ObbetecDbType.DateTime;
						break;
					case DbType.Double:
						_obbetecType = ObbetecDbType.Double;
						break;
					case DbType.Guid:
						_obbetecType = ObbetecDbType.Guid;
						break;
					case DbType.Int16:
					case DbType.UInt16:
						_obbetecType = ObbetecDbType.SmallInt;
						break;
					case DbType.Int32:
					case DbType.UInt32:
						_obbetecType = ObbetecDbType.Int;
						break;
					case DbType.Int64:
					case DbType.UInt64:
						_obbetecType = ObbetecDbType.BigInt;
						break;
					case DbType.String:
						_obbetecType = ObbetecDbType.NVarChar;
						break;

					case DbType.Binary:
					case DbType.Boolean:
					case DbType.Currency:
					case DbType.Date:
					case DbType.Decimal:
					case DbType.Object:
					case DbType.SByte:
					case DbType.Single:
					case DbType.Time:
					default:
						throw new ServerException("Sorry, unsupported parameter type");
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the parameter direction.
		/// </summary>
		/// <value>The direction.</value>
		public override ParameterDirection Direction
		{
			get
			{
				return _direction;
			}
			set
			{
				_direction = value;
				// Setting Direction also records it as the original direction in _Direction.
				_Direction = value;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the parameter is nullable.
		/// </summary>
		/// <value><c>true</c> if this instance is nullable; otherwise, <c>false</c>.</value>
		public override bool IsNullable
		{
			get
			{
				return _isNullable;
			}
			set
			{
				_isNullable = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the name of the parameter.
		/// </summary>
		/// <value>The name of the parameter.</value>
		public override string ParameterName
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the name of the source column.
		/// </summary>
		/// <value>The name of the source column.</value>
		public override string SourceColumn
		{
			get
			{
				return _srcColumn;
			}
			set
			{
				_srcColumn = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the version of the source.
		/// </summary>
		/// <value>The version of the source.</value>
		public override DataRowVersion SourceVersion
		{
			get
			{
				return _srcVersion;
			}
			set
			{
				_srcVersion = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the parameter value; if the parameter type isn't specified already, it is derived
		/// from the Value object's true type.
		/// </summary>
		/// <value>The value.</value>
		public override object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				// The type is inferred only while it is still Null, so later values never change
				// it. A null value, or a type not listed here (for example float, decimal or
				// bool), leaves it Null.
				if (_obbetecType == ObbetecDbType.Null && value != null)
				{
					// attempt at guessing the Obbetec type
					if (value.GetType() == typeof(short) ||
							   value.GetType() == typeof(ushort)) _obbetecType = ObbetecDbType.SmallInt;
					else if (value.GetType() == typeof(int) ||
					         value.GetType() == typeof(uint)) _obbetecType = ObbetecDbType.Int;
					else if (value.GetType() == typeof(long) ||
					         value.GetType() == typeof(ulong)) _obbetecType = ObbetecDbType.BigInt;
					else if (value.GetType() == typeof(double)) _obbetecType = ObbetecDbType.Double;
					else if (value.GetType() == typeof(DateTime)) _obbetecType = ObbetecDbType.DateTime;
					else if (value.GetType() == typeof(string)) _obbetecType = ObbetecDbType.VarChar;
					else if (value.GetType() == typeof(byte[])) _obbetecType = ObbetecDbType.Blob;
					else if (value.GetType() == typeof(Guid)) _obbetecType = ObbetecDbType.Guid;
				}
			}
		}

		/// <summary>
		/// Gets or sets the original parameter direction.
		/// </summary>
		/// <value>The direction.</value>
		public virtual ParameterDirection _Direction
		{
			get
			{
				return _originalDirection;
			}
			set
			{
				_originalDirection = value;
			}
		}
		
		private void InternalConstruction(string name, ObbetecDbType obbetecType)
		{
			_name = name;
			_obbetecType = obbetecType;
			// The default DbType is Object, a value the DbType setter itself would reject.
			_dbType = DbType.Object;
			_value = null;
			_size = 0;
			_srcColumn = string.Empty;
			_direction = ParameterDirection.Input;
			_originalDirection = ParameterDirection.Input;
			_isNullable = false;
			_precision = 0;
			_scale = 0;
			_srcVersion = DataRowVersion.Current;
		}
		
		private string _name;
		private ObbetecDbType _obbetecType;
		private DbType _dbType;
		private object _value;
		private int _size;
		private string _srcColumn;
		private ParameterDirection _direction;
		private ParameterDirection _originalDirection;
		private bool _isNullable;
		private byte _precision;
		private byte _scale;
		private DataRowVersion _srcVersion;

		/// <summary>
		/// Gets or sets the maximum size of the value, in bytes.
		/// </summary>
		public override int Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the source column is nullable.
		/// </summary>
		public override bool SourceColumnNullMapping
		{
			get
			{
				return _srcColumnNullMapping;
			}
			set
			{
				_srcColumnNullMapping = value;
			}
		}

		/// <summary>
		/// Resets the type to the default, so that the next Value infers it.
		/// </summary>
		public override void ResetDbType()
		{
			_dbType = DbType.Object;
			_obbetecType = ObbetecDbType.Null;
		}

		private bool _srcColumnNullMapping;
	}
}
