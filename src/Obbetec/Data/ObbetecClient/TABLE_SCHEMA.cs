/*
 * Holds one table's columns, keyed by ordinal, and builds parameterized INSERT, UPDATE and DELETE
 * text for that table. AddField collects the columns. ReadDbSchema fills in the catalog, table
 * name, base column names and default/nullable flags from the system tables, and decides whether
 * writes are possible. PrepareInsertCommand creates the parameters that MakeInsert later finds by
 * name. Both walk the same Hashtable, so no AddField call should come between them. Parameter
 * names join "p", the table id and a column step: table 25 at step 3 gives "p253". Once read_only
 * is set, the three command builders return null.
 */
using System;
using System.Collections;
using System.Data;

namespace Obbetec.Data.ObbetecClient
{
	class TABLE_SCHEMA
	{
		/// <summary>
		/// Nothing shown ever resets read_only. It is set by a duplicate ordinal in AddField or a
		/// key mismatch in ReadDbSchema. Of these two flags, only PrepareInsertCommand reads
		/// allow_add.
		/// </summary>
		bool read_only, allow_add;
		UInt64 table_id;
		String table_name, catalog;
		/// <summary>
		/// Number of key columns found by ReadDbSchema, or 1 for the ##rid fallback. It starts at
		/// 0.
		/// </summary>
		int nprimary_keys;
		Hashtable columns;


		/// <summary>
		/// Dereferences the pointer once, so the caller must pass a valid address. The id is copied
		/// and the pointer is not kept.
		/// </summary>
		unsafe public TABLE_SCHEMA(UInt64* _table_id)
		{
			table_name = null;
			read_only = false;
			allow_add = true;
			table_id = *_table_id;
			columns = new Hashtable();
		}

		/// <summary>
		/// Appends the INSERT to a command filled by PrepareInsertCommand. At column step ip of the
		/// same Hashtable enumeration the parameter named p + table_id + ip is taken, and a step
		/// without one (a hidden or Blob column) is skipped.
		/// </summary>
		public void MakeInsert(ObbetecCommand command)
		{
			if (command != null)
			{
				// Create a new insert command for this table
				ObbetecParameter _param;
				String _values = "VALUES(";
				String _dec = "", _col = "(";
				String _cmd;
				int ip = 0;
				bool first = true;
				bool _ret;


				_cmd = String.Format("INSERT INTO {0}.{1}", catalog, table_name);
				foreach (ObbetecDbField _fi in columns.Values)
				{
					_ret = false;
					// A step with no parameter still advances ip, which keeps later names in line
					// with PrepareInsertCommand's numbering.
					int _index = command.Parameters.IndexOf(String.Format("p{0}{1}", table_id, ip));
					if (_index == -1)
					{
						ip++;
						continue;
					}
					_param = command.Parameters[_index];
					// Direction keeps the setting from PrepareInsertCommand, and _Direction
					// receives this row's choice, so each call decides again.
					_param._Direction = _param.Direction;

					// InputOutput marks a default, non-nullable column. Given a null or DBNull
					// value, the column is left out of the insert (Output) and read back with
					// last_row. Given a value, it is inserted as Input.
					if (_param._Direction == ParameterDirection.InputOutput)
					{
						if (_param.Value == null || _param.Value.GetType() == typeof(DBNull))
						{
							if (_fi.IsDefault == false || _fi.IsNullable == true)
							{
								_param._Direction = ParameterDirection.Input;
							}
							else
							{
								_param._Direction = ParameterDirection.Output;
								_ret = true;
							}
						}
						else
						{
							_param._Direction = ParameterDirection.Input;
						}
					}
					// Output columns, which include every UniqueIdentifier parameter, stay out of
					// the column list.
					if (_fi.Visible == true && _param._Direction != ParameterDirection.Output && _fi.FieldObbetecType != ObbetecDbType.Blob)
					{
						// Build the insert query
						if (first)
							first = false;
						else
						{
							_col = string.Concat(_col, ",");
							_values = string.Concat(_values, ",");
						}
						_col = string.Concat(_col, "[", _fi.BaseName, "]");
						_values = string.Concat(_values, String.Format("@p{0}{1}", table_id, ip));
					}
					// A UniqueIdentifier Output parameter is declared from scope_identity(). A
					// column marked _ret, or any other Output, is declared from last_row of its
					// base name. Input columns need no declaration.
					if (_ret == false && (_param._Direction != ParameterDirection.Output || _fi.FieldObbetecType == ObbetecDbType.UniqueIdentifier))
					{
						if (_param._Direction == ParameterDirection.Output)
						{
							_dec = string.Concat(_dec, String.Format("\nDECLARE @p{0}{1} {2}\nSET @p{0}{1}=scope_identity()\n",
									table_id, ip, TypeConverter.GetObbetecDBType(_fi.FieldObbetecType)));
						}
					}
					else
					{
						_dec = string.Concat(_dec, String.Format("\nDECLARE @p{0}{1} {3}\nSET @p{0}{1}=last_row({2})\n",
								table_id, ip, _fi.BaseName, TypeConverter.GetObbetecDBType(_fi.FieldObbetecType)));
					}
					ip++;
				}

				// With steps 0 and 1 both inserted for table 25, this produces: INSERT INTO
				// cat.tbl([a],[b]) VALUES(@p250,@p251), followed by any declarations.
				_cmd = string.Concat(_cmd, _col, ") ", _values, ") \n", _dec);

				// The text is appended rather than assigned. PrepareInsertCommand leaves
				// CommandText empty beforehand.
				command.CommandText = string.Concat(command.CommandText, _cmd);
			}
		}

		public ObbetecCommand PrepareInsertCommand(ObbetecConnection conn, ObbetecCommand command)
		{
			// Returns null for a read-only table or one where an insert is not possible; a command
			// passed in is then left unchanged.
			if (read_only != true && allow_add != false)
			{
				if (command == null)
				{
					command = new ObbetecCommand();
				}

				int ip = 0;
				ObbetecParameter param;

				foreach (ObbetecDbField _fi in columns.Values)
				{
					ParameterDirection direction = ParameterDirection.Input;
					// A UniqueIdentifier column always gets an Output parameter, whatever its
					// Visible or Blob state. MakeInsert fills it from scope_identity().
					if (_fi.FieldObbetecType == ObbetecDbType.UniqueIdentifier)
					{
						param = new ObbetecParameter();
						param.ParameterName = String.Format("p{0}{1}", table_id, ip);
						param.ObbetecType = _fi.FieldObbetecType;
						param.Direction = ParameterDirection.Output;
						param._Direction = param.Direction;
						param.SourceColumn = _fi.FieldName;
						param.SourceVersion = DataRowVersion.Current;
						command.Parameters.Add(param);
					}
					else
					{
						if (_fi.IsDefault == true && _fi.IsNullable == false)
						{
							direction = ParameterDirection.InputOutput;
						}
					}
					// Hidden and Blob columns get no parameter here, but ip still advances below,
					// so the names match MakeInsert's steps.
					if (_fi.FieldObbetecType != ObbetecDbType.UniqueIdentifier && _fi.Visible == true && (_fi.FieldObbetecType != ObbetecDbType.Blob))
					{
						param = new ObbetecParameter();
						param.ParameterName = String.Format("p{0}{1}", table_id, ip);
						param.ObbetecType = _fi.FieldObbetecType;
						param.Direction = direction;
						param._Direction = param.Direction;
						param.SourceColumn = _fi.FieldName;
						param.SourceVersion = DataRowVersion.Current;
						command.Parameters.Add(param);
					}
					ip++;
				}

				// Parameters already in a command passed in are not removed; only CommandText is
				// reset.
				command.Connection = conn;
				command.CommandText = "";

				return (command);
			}

			return (null);
		}

		public ObbetecCommand MakeDeleteCommand(ObbetecConnection conn, ObbetecCommand command)
		{
			// Unlike insert, delete ignores allow_add and needs only a writable table.
			if (read_only != false)
				return (null);

			if (command == null)
			{
				command = new ObbetecCommand();
			}

			int ip = 0;
			ObbetecParameter param;
			String _where = "WHERE";
			String _cmd;
			bool first = true;

			_cmd = String.Format("DELETE FROM {0}.{1} ", catalog, table_name);

			// Only primary-key columns are used, and ip counts only them. Keys at ordinals id and
			// k give: DELETE FROM c.t WHERE [id]=@p250 AND [k]=@p251.
			foreach (ObbetecDbField _fi in columns.Values)
			{
				if (_fi.IsPrimaryKey)
				{
					if (first == false)
					{
						_where = string.Concat(_where, " AND ");
					}
					else
						first = false;

					_where = string.Concat(_where, String.Format(" [{0}]=@p{1}{2}", _fi.BaseName, table_id, ip));

					param = new ObbetecParameter();
					param.ParameterName = String.Format("p{0}{1}", table_id, ip++);
					param.ObbetecType = _fi.FieldObbetecType;
					param.Direction = ParameterDirection.Input;
					param.SourceColumn = _fi.FieldName;
					// Original is used so the row is matched by the key it had when it was read,
					// even if the key has been edited.
					param.SourceVersion = DataRowVersion.Original;
					command.Parameters.Add(param);
				}
			}

			// If no column is a key, the text ends with WHERE and no condition.
			_cmd = string.Concat(_cmd, _where, "\n");

			command.Connection = conn;
			command.CommandText = string.Concat(command.CommandText, _cmd);

			return (command);
		}

		public ObbetecCommand MakeUpdateCommand(ObbetecConnection conn, ObbetecCommand command)
		{
			if (read_only == true)
			{
				return (null);
			}

			if (command == null)
			{
				command = new ObbetecCommand();
			}

			int ip = 0;
			ObbetecParameter param;
			String _dec = "", _set = "SET\n", _where = "\nWHERE\n", _cmd;
			bool firstSet = true, firstWhere = true;

			_cmd = string.Format("UPDATE {0}.{1}\n ", catalog, table_name);

			foreach (ObbetecDbField _fi in columns.Values)
			{
				// Every visible, non-Blob column gets a Current-version parameter. Partition
				// fields stay out of SET; their parameter is Output and is declared from last_row.
				if (_fi.Visible == true && _fi.FieldObbetecType != ObbetecDbType.Blob)
				{
					if (_fi.IsPartitionField != true)
					{
						if (firstSet == true)
							firstSet = false; else _set = string.Concat(_set, ",");

						_set = string.Concat(_set, String.Format("[{0}]=@p{1}{2}", _fi.BaseName, table_id, ip));
					}

					param = new ObbetecParameter();
					param.ParameterName = String.Format("p{0}{1}", table_id, ip);
					param.ObbetecType = _fi.FieldObbetecType;
					param.Direction = (_fi.IsPartitionField == true) ? ParameterDirection.Output : ParameterDirection.Input;
					param.SourceColumn = _fi.FieldName;
					param.SourceVersion = DataRowVersion.Current;
					command.Parameters.Add(param);

					if (_fi.IsPartitionField == true)
					{
						_dec = string.Concat(_dec, String.Format("\nDECLARE @p{0}{1} {3}\nSET @p{0}{1}=last_row({2})\n",
								table_id, ip, _fi.BaseName, TypeConverter.GetObbetecDBType(_fi.FieldObbetecType)));
					}

					ip++;
				}
				// A key column takes a second parameter at the next step with its Original value.
				// For example, a visible key at step 0 gives SET [id]=@p250 ... WHERE [id]=@p251.
				if (_fi.IsPrimaryKey)
				{
					if (firstWhere == false)
					{
						_where = string.Concat(_where, " AND ");
					}
					else
						firstWhere = false;

					_where = string.Concat(_where, String.Format(" [{0}]=@p{1}{2}", _fi.BaseName, table_id, ip));

					param = new ObbetecParameter();
					param.ParameterName = String.Format("p{0}{1}", table_id, ip);
					param.ObbetecType = _fi.FieldObbetecType;
					// A UniqueIdentifier key is InputOutput and is also declared from last_row
					// below.
					param.Direction = _fi.FieldObbetecType != ObbetecDbType.UniqueIdentifier ? ParameterDirection.Input : ParameterDirection.InputOutput;
					param.SourceColumn = _fi.FieldName;
					param.SourceVersion = DataRowVersion.Original;
					command.Parameters.Add(param);
					if (_fi.FieldObbetecType == ObbetecDbType.UniqueIdentifier)
					{
						_dec = string.Concat(_dec, String.Format("\nDECLARE @p{0}{1} {3}\nSET @p{0}{1}=last_row({2})\n",
								table_id, ip, _fi.BaseName, TypeConverter.GetObbetecDBType(_fi.FieldObbetecType)));
					}

					ip++;
				}
			}

			// If no column qualifies for SET, the text holds SET with no assignments.
			_cmd = string.Concat(_cmd, _set, _where, "\n", _dec, "\n");

			command.Connection = conn;
			command.CommandText = string.Concat(command.CommandText, _cmd);

			return command;
		}

		public void AddField(ObbetecDbField _field)
		{
			// Other tables that no user tables will not support insert or update commands
			if (table_id < 20)
				return;
			// Fields belonging to other tables are ignored, and nothing is added once the table is
			// read-only.
			if (table_id != _field.TableOrdinal || read_only == true)
			{
				return;
			}

			// Check if this field already exist in the table, simple does not add it
			if (columns.ContainsKey(_field.Ordinal) == false)
			{
				// A repeated ordinal is skipped, and the else branch below also makes the whole
				// table read-only.
				columns.Add(_field.Ordinal, _field);
			}
			else
				read_only = true;
		}

		public void ReadDbSchema(ObbetecConnection conn)
		{
			if (read_only == false)
			{
				ObbetecDataReader _reader;
				bool _first = true, hosting_conn = false;

				// A connection that arrives closed is opened here and closed right after
				// ExecuteReader. One that arrives open is left open.
				if (conn.State == ConnectionState.Closed)
				{
					hosting_conn = true;
					conn.Open();
				}

				ObbetecCommand _command = new ObbetecCommand(
					@"SELECT t2.name,t1.name tablename, t3.keys ,
								  t4.id,t4.name columnname, 
								  nullable,
								  case 
									  when [default] != '' or [default_func] != -1 then 1 
									  when 1=1 then 0 
								  end as isdefault, 
								  case 
									  when t4.type = 32768 then 1 
									  when 1=1 then 0 
								  end as isauto 
								  FROM system.systables t1 
								  join system.syscatalogs t2 on (t1.catalog_id = t2.id) 
								  join system.sysindexes t3 on (t1.id = t3.table_id) 
								  join system.syscolumns t4 on (t1.id = t4.table_id)
								  where id=@tableId", conn);
				_command.Parameters.Add(new ObbetecParameter("tableId", table_id));
				_command.Prepare();
				_reader = _command.ExecuteReader();

				if (hosting_conn == true)
					conn.Close();

				while (_reader.Read())
				{
					// Catalog, table name and key list are taken from the first row only.
					if (_first == true)
					{
						catalog = _reader.GetString(0);
						table_name = _reader.GetString(1);
						string _key = _reader.GetString(2);
						if (_key == "")
						{
							// Find for ##rid
							foreach (ObbetecDbField fi in columns.Values)
							{
								if (fi.IsPrimaryKey == true && fi.FieldName == "##rid")
								{
									fi.BaseName = "##rid";
									nprimary_keys = 1;
									break;
								}
							}
							// Without a ##rid key column, the table becomes read-only and reading
							// stops.
							if (nprimary_keys != 1)
							{
								read_only = true;
								_reader.Close();
								return;
							}
						}
						else
						{
							// Split the keys
							String[] _skeys = _key.Split('|');

							int i = 0;
							while (i < _skeys.Length && _skeys[i] != "")
							{
								// ToInt16(null) parses with the current culture, so a non-numeric
								// piece throws FormatException.
								ObbetecDbField _dbfield = (ObbetecDbField)columns[((IConvertible)_skeys[i]).ToInt16(null)];
								if (_dbfield == null || _dbfield.IsPrimaryKey == false)
								{
									read_only = true;
									_reader.Close();
									return;
								}
								++i;
							}
							nprimary_keys = i;
						}
						_first = false;
					}

					// Result columns: 3 is the column id, 4 the name, 5 nullable, 6 isdefault, 7
					// isauto.
					ObbetecDbField _field = (ObbetecDbField)columns[_reader.GetInt16(3)];
					if (_field != null)
					{
						_field.BaseName = _reader.GetString(4);
						_field.IsDefault = _reader.GetInt16(6) != 0;
						_field.IsNullable = _reader.GetInt16(5) != 0;
					}
					else if (_reader.GetInt16(5) == 0 && _reader.GetInt16(6) == 0 && _reader.GetInt16(7) == 0)
					{
						/* Some fields of this table does not have a default,
						 * can't be null or is not auto_increment.
						 * Insert command is not suported.
						 */
						allow_add = false;
					}
				}

				_reader.Close();
			}
		}
	}
}
