namespace Obbetec.Data.ObbetecClient
{
	using System;
	using System.Runtime.InteropServices;

	public partial class ObbetecDataReader
	{
		/// <summary>
		/// Advances to the next record and loads its field values; false once closed or past the
		/// last record.
		/// </summary>
		/// <returns>true while there are more rows.</returns>
		public override unsafe bool Read()
		{
			if (isClosed || sdkRecordset == null)
			{
				return false;
			}
			// The recordset starts on its first row, so only later calls move.
			if (recordsRead != 0)
			{
				ScdriverInterop.CRecordset_Next(*(void**)sdkRecordset);
			}
			if (ScdriverInterop.IsRecordsetEOF(sdkRecordset))
			{
				return false;
			}
			for (int i = 0; i < fieldCount; i++)
			{
				scdriverNative.CFieldStream* stream = (scdriverNative.CFieldStream*)((byte*)ScdriverInterop.CRecordset_GetFieldInfo(*(void**)sdkRecordset, i) + 136);
				ObbetecDbField field = fields[i];
				field.IsNull = ScdriverInterop.IsFieldNull(stream);
				if (field.IsNull)
				{
					field.Value = DBNull.Value;
					field.FieldSize = 0;
					continue;
				}
				int size = ScdriverInterop.GetFieldSize(stream);
				byte[] buffer = new byte[size + 1];
				fixed (byte* data = buffer)
				{
					ScdriverInterop.CFieldStream_ReadField(stream, data, &size);
					field.Value = DecodeValue(field.FieldObbetecType, (sbyte*)data, size);
				}
				field.FieldSize = size;
			}
			recordsRead++;
			return true;
		}

		/// <summary>
		/// Takes the counts, the allow flags and the field descriptions from the recordset.
		/// </summary>
		internal unsafe void ReadFields()
		{
			int rows;
			long affected;
			sbyte add, edit, delete;
			ScdriverInterop.GetRecordsetSchemaInfo(sdkRecordset, &rows, &affected, &add, &edit, &delete);
			recordsetCount = rows;
			recordsAffected = affected;
			allowAdd = add != 0;
			allowEdit = edit != 0;
			allowDelete = delete != 0;

			fieldCount = ScdriverInterop.CRecordset_GetFieldCount(*(void**)sdkRecordset);
			fields = new ObbetecDbField[fieldCount];
			vfieldCount = 0;
			for (int i = 0; i < fieldCount; i++)
			{
				byte* info = (byte*)ScdriverInterop.CRecordset_GetFieldInfo(*(void**)sdkRecordset, i);
				fields[i] = new ObbetecDbField(Marshal.PtrToStringAnsi((IntPtr)info), (ObbetecDbType)(*(int*)(info + 164)),
					*(short*)(info + 168), *(short*)(info + 170), *(ulong*)(info + 128));
				if (fields[i].Visible)
				{
					vfieldCount++;
				}
			}
		}

		/// <summary>
		/// Decodes a value the driver wrote in the encoding of its type.
		/// </summary>
		internal unsafe object DecodeValue(ObbetecDbType type, sbyte* data, int size)
		{
			switch (type)
			{
				case ObbetecDbType.SmallInt: return *(short*)data;
				case ObbetecDbType.Int: return *(int*)data;
				case ObbetecDbType.Float: return *(float*)data;
				case ObbetecDbType.Double: return *(double*)data;
				case ObbetecDbType.DateTime: return DateTime.FromOADate(*(double*)data);
				case ObbetecDbType.BigInt:
				case ObbetecDbType.UniqueIdentifier: return *(long*)data;
				case ObbetecDbType.Guid: return ReadGuidField(data, 16);
				case ObbetecDbType.Blob: return ReadArrayField(data, size);
				default: return Marshal.PtrToStringAnsi((IntPtr)data, size);
			}
		}
	}
}
