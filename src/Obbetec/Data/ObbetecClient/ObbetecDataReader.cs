namespace Obbetec.Data.ObbetecClient
{
	using System;
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Class for obtaining a read-only, forward only, stream of data from a Obbetec server.
	/// </summary>
	public partial class ObbetecDataReader : DbDataReader
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecDataReader"/> class.
		/// </summary>
		/// <param name="sdkRecordset">The SDK recordset.</param>
		public unsafe ObbetecDataReader(scdriverNative.CRecordset* sdkRecordset)
		{
			// The reader owns the native recordset and frees it on Close or Dispose. Counters
			// start at zero.
			this.sdkRecordset = sdkRecordset;
			
			isClosed = false;
			fieldCount = 0;
			vfieldCount = 0;
			recordsRead = 0;
		}

		private unsafe void ReleaseRecordset()
		{
			scdriverNative.CRecordset* _sdkRecordset = sdkRecordset;
			if (_sdkRecordset != null)
			{
				// Release order: run the destructor, free the inner block, then free the recordset
				// itself. Clearing the pointer makes a second call do nothing.
				ScdriverInterop.CRecordset_dtor(*(void**)_sdkRecordset);
				ScdriverInterop.delete(*(void**)_sdkRecordset);
				ScdriverInterop.delete(_sdkRecordset);
				sdkRecordset = null;
			}
		}
		
		/// <summary>
		/// Gets an array of ObbetecDbField objects containing the fields
		/// of data we are manuipulating.
		/// </summary>
		/// <value>The fields.</value>
		public ObbetecDbField[] Fields
		{
			get
			{
				return fields;
			}
		}
		
		/// <summary>
		/// Gets a value indicating how many data fields there are in 
		/// the current result set.  
		/// </summary>
		/// <value>The field count.</value>
		public override int FieldCount
		{
			get
			{
				return fieldCount;
			}
		}
		
		/// <summary>
		/// Gets the visible field count.
		/// </summary>
		/// <value>The visible field count.</value>
		public override int VisibleFieldCount
		{
			get
			{
				return vfieldCount;
			}
		}
		
		/// <summary>
		/// Gets the <see cref="Object"/> with the specified name.
		/// </summary>
		/// <value></value>
		public override object this[string name]
		{
			get
			{
				int fieldIndex = GetOrdinal(name);
				// An unknown name returns null here instead of throwing.
				if (fieldIndex == -1)
				{
					return null;
				}
				CheckIndex(fieldIndex);
				return fields[fieldIndex].Value;
			}
		}
		
		/// <summary>
		/// Gets the <see cref="Object"/> with the specified index.
		/// </summary>
		/// <value></value>
		public override object this[int fieldIndex]
		{
			get
			{
				CheckIndex(fieldIndex);
				return fields[fieldIndex].Value;
			}
		}

		/// <summary>
		/// Gets a value indicating the depth of nesting for the current row.
		/// </summary>
		/// <value></value>
		public override int Depth
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data reader is closed.
		/// </summary>
		/// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
		public override bool IsClosed
		{
			get
			{
				return isClosed;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the result set has any resulting rows.
		/// </summary>
		/// <value><c>true</c> if this instance has rows; otherwise, <c>false</c>.</value>
		public override bool HasRows
		{
			get
			{
				// HasRows depends only on recordsetCount, not on how many rows have been read.
				return recordsetCount != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating how many records have been affected by this result set.
		/// </summary>
		/// <value></value>
		public override int RecordsAffected
		{
			get
			{
				// The long count is truncated to int.
				return (int)recordsAffected;
			}
		}

		/// <summary>
		/// Gets a value indicating whether rows can be added to the result set.
		/// </summary>
		/// <value><c>true</c> if [allow add]; otherwise, <c>false</c>.</value>
		public virtual bool AllowAdd
		{
			get
			{
				return allowAdd;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the result set can be edited.
		/// </summary>
		/// <value><c>true</c> if [allow edit]; otherwise, <c>false</c>.</value>
		public virtual bool AllowEdit
		{
			get
			{
				return allowEdit;
			}
		}

		/// <summary>
		/// Gets a value indicating whether result set records can be deleted.
		/// </summary>
		/// <value><c>true</c> if [allow delete]; otherwise, <c>false</c>.</value>
		public virtual bool AllowDelete
		{
			get
			{
				return allowDelete;
			}
		}

		/// <summary>
		/// Gets the name of the specified field.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The name of the specified field.</returns>
		public override string GetName(int i)
		{
			CheckIndex(i);
			return fields[i].FieldName;
		}

		/// <summary>
		/// Gets the data type information for the specified field.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The data type information for the specified field.</returns>
		public override string GetDataTypeName(int i)
		{
			CheckIndex(i);
			return fields[i].DataTypeName;
		}

		/// <summary>
		/// Gets the Type information corresponding to the type of <see cref="Object"/> that would be returned from <see cref="M:System.Data.IDataRecord.GetValue(System.Int32)"/>.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>
		/// The <see cref="Type"/> information corresponding to the type of <see cref="Object"/> that would be returned from <see cref="M:System.Data.IDataRecord.GetValue(System.Int32)"/>.
		/// </returns>
		public override Type GetFieldType(int i)
		{
			CheckIndex(i);
			return fields[i].FieldType;
		}

		/// <summary>
		/// Return the value of the specified field.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>
		/// The <see cref="Object"/> which will contain the field value upon return.
		/// </returns>
		public override object GetValue(int i)
		{
			CheckIndex(i);
			return fields[i].Value;
		}

		/// <summary>
		/// Gets all the attribute fields in the collection for the current row.
		/// </summary>
		/// <param name="values">An array of <see cref="Object"/> to copy the attribute fields into.</param>
		/// <returns>The number of instances of <see cref="Object"/> in the array.</returns>
		public override int GetValues(object[] values)
		{
			// Copies the smaller of values.Length and FieldCount entries. An empty array returns 0.
			int count = Math.Min(values.Length, fieldCount);
			for (int i = 0; i < count; i++)
			{
				CheckIndex(i);
				values[i] = fields[i].Value;
			}
			return count;
		}

		/// <summary>
		/// Gets the size of the field.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>returns and int representing the size of the field</returns>
		public virtual int GetFieldSize(int i)
		{
			CheckIndex(i);
			return fields[i].FieldSize;			
		}

		/// <summary>
		/// Return the index of the named field.
		/// </summary>
		/// <param name="name">The name of the field to find.</param>
		/// <returns>The index of the named field.</returns>
		public override int GetOrdinal(string name)
		{
			// The first pass matches case exactly, the second ignores it; each returns the first match
			// in field order. -1 means no field matched.
			int v = LookupFieldByName(name, true);
			if (v == -1)
			{
				v = LookupFieldByName(name, false);
			}
			return v;
		}

		/// <summary>
		/// Gets the value of the specified field as a Boolean.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override bool GetBoolean(int i)
		{
			CheckIndex(i);
			return Convert.ToBoolean(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a byte.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override byte GetByte(int i)
		{
			CheckIndex(i);
			return Convert.ToByte(fields[i].Value);
		}

		/// <summary>
		/// Reads a stream of bytes from the specified index, into the buffer given at a given offset for the given range.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <param name="fieldOffset">The index within the field from which to start the read operation.</param>
		/// <param name="buffer">The buffer into which to copy the data.</param>
		/// <param name="bufferOffset">The index within the buffer where the write operation is to start.</param>
		/// <param name="length">The maximum length to copy into the buffer.</param>
		/// <returns>The actual number of bytes read.</returns>
		public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
		{
			long result = 0L;

			CheckIndex(i);
			if (buffer == null)
			{
				// A null buffer asks only for the field length, so FieldSize is returned and
				// nothing is copied.
				return fields[i].FieldSize;
			}
			// Value must be a byte[]; any other type throws InvalidCastException.
			byte[] data = (byte[]) fields[i].Value;
			for (long index = fieldOffset; result < length; index++)
			{
				long v = result + bufferOffset;
				// Copying stops at the end of either the buffer or the data, so the result can
				// be less than length. Example: with 10 data bytes, fieldOffset 8 and length
				// 5, only 2 bytes are copied.
				if (v >= buffer.Length || index >= data.Length)
				{
					break;
				}
				buffer[(int)v] = data[index];
				result++;
			}
			return result;
		}

		/// <summary>
		/// Gets the value of the specified field as a character.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field as a character.</returns>
		public override char GetChar(int i)
		{
			CheckIndex(i);
			return Convert.ToChar(fields[i].Value);
		}

		/// <summary>
		/// Reads a stream of characters from the specified index, into the buffer given at a given offset for the given range.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <param name="fieldOffset">The index within the field from which to start the read operation.</param>
		/// <param name="buffer">The buffer into which to copy the data.</param>
		/// <param name="bufferOffset">The index within the buffer where the write operation is to start.</param>
		/// <param name="length">The maximum length to copy into the buffer.</param>
		/// <returns>The actual number of characters read.</returns>
		public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
		{
			long result = 0L;
			
			CheckIndex(i);
			if (buffer == null)
			{
				return fields[i].FieldSize;
			}
			// Value must be a char[]; a string value throws InvalidCastException.
			char[] data = (char[]) fields[i].Value;
			for (long index = fieldOffset; result < length; index++)
			{
				long v = result + bufferOffset;
				// Same bounds as GetBytes. The count returned is the number of characters
				// actually copied.
				if (v >= buffer.Length || index >= data.Length)
				{
					break;
				}
				buffer[(int)v] = data[index];
				result++;
			}
			return result;
		}

		/// <summary>
		/// Gets the value of the specified field as a global unique identifier (GUID).
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override Guid GetGuid(int i)
		{
			CheckIndex(i);
			return (Guid)fields[i].Value;
		}

		/// <summary>
		/// Gets the value of the specified field as a 16-bit signed integer.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override short GetInt16(int i)
		{
			CheckIndex(i);
			return Convert.ToInt16(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a 32-bit signed integer.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override int GetInt32(int i)
		{
			CheckIndex(i);
			return Convert.ToInt32(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a 64-bit signed integer.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override long GetInt64(int i)
		{
			CheckIndex(i);
			return Convert.ToInt64(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a float.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override float GetFloat(int i)
		{
			CheckIndex(i);
			// This is an unboxing cast, so Value must be a boxed float; a boxed double throws
			// InvalidCastException.
			return (float) fields[i].Value;
		}

		/// <summary>
		/// Gets the value of the specified field as a double.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override double GetDouble(int i)
		{
			CheckIndex(i);
			return Convert.ToDouble(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a string.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override string GetString(int i)
		{
			CheckIndex(i);
			return Convert.ToString(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a <see cref="Decimal"/> object.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override decimal GetDecimal(int i)
		{
			CheckIndex(i);
			return Convert.ToDecimal(fields[i].Value);
		}

		/// <summary>
		/// Gets the value of the specified field as a <see cref="DateTime"/> object.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>The value of the field.</returns>
		public override DateTime GetDateTime(int i)
		{
			CheckIndex(i);
			return Convert.ToDateTime(fields[i].Value);
		}

		/// <summary>
		/// Gets unimplemented <see cref="IDataReader"/> for the specified field.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>returns null</returns>
		public virtual IDataReader GetData(int i)
		{
			return null;
		}

		/// <summary>
		/// Return whether the specified field is set to null.
		/// </summary>
		/// <param name="i">The index of the field to find.</param>
		/// <returns>true or false.</returns>
		public override bool IsDBNull(int i)
		{
			CheckIndex(i);
			return fields[i].IsNull;
		}

		/// <summary>
		/// Closes the ObbetecDataReader
		/// </summary>
		public override unsafe void Close()
		{
			scdriverNative.CRecordset* _sdkRecordset;

			if (!isClosed)
			{
				isClosed = true;
				// isClosed is set before freeing, so repeated Close calls skip the native release.
				_sdkRecordset = sdkRecordset;
				if (_sdkRecordset != null)
				{
					ScdriverInterop.CRecordset_dtor(*(void**)_sdkRecordset);
					ScdriverInterop.delete(*(void**)_sdkRecordset);
					ScdriverInterop.delete(_sdkRecordset);
					sdkRecordset = null;
				}
			}
		}
		
		/// <summary>
		/// Advances the data reader to the next result set.  
		/// </summary>
		/// <returns></returns>
		public override bool NextResult()
		{
			return false;
		}
		
		/// <summary>
		/// Returns a schema table
		/// </summary>
		/// <returns></returns>
		public override DataTable GetSchemaTable()
		{
			return null;
		}
		
		/// <summary>
		/// Returns the enumerator
		/// </summary>
		/// <returns></returns>
		public override System.Collections.IEnumerator GetEnumerator()
		{
			return null;
		}
		
		private void CheckIndex(int i)
		{
			// index error checking
			if (i < 0 || i >= fieldCount)
			{
				throw new IndexOutOfRangeException("Invalid index for the field.");
			}		
		}
		
		private unsafe byte[] ReadArrayField(sbyte* data, int size)
		{
			// A size of 0 gives an empty array. The caller must ensure that size bytes are
			// readable at data.
			byte[] result = new byte[size];
			for (int i = 0; i < size; i++)
			{
				result[i] = (byte) *(data + i);
			}
			return result;
		}
		
		private unsafe Guid ReadGuidField(sbyte* data, int size)
		{
			// The Guid constructor requires exactly 16 bytes and throws ArgumentException
			// otherwise.
			return new Guid(ReadArrayField(data, size));
		}
		
		private int LookupFieldByName(string name, bool sensitive)
		{
			for (int i = 0; i < FieldCount; i++)
			{
				// The third argument of string.Compare is ignoreCase, so a case-sensitive
				// lookup passes false.
				if (string.Compare(fields[i].FieldName, name, !sensitive) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Data.Common.DbDataReader"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The native recordset is released only on the disposing path; base disposal runs even
			// if the release throws.
			if (disposing)
			{
				try
				{
					this.ReleaseRecordset();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private unsafe scdriverNative.CRecordset* sdkRecordset;
		private bool isClosed;
		private int fieldCount;
		private int vfieldCount;
		private int recordsetCount;
		private long recordsAffected;
		private bool allowAdd;
		private bool allowEdit;
		private bool allowDelete;
		private long recordsRead;
		private ObbetecDbField[] fields;
	}
}
