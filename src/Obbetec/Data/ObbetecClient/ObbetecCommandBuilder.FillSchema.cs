using System;

namespace Obbetec.Data.ObbetecClient
{
	public partial class ObbetecCommandBuilder
	{
		/// <summary>
		/// Groups the fields of the command's reader by base table, then reads each table's
		/// catalog entry. Fields without a base table are left out.
		/// </summary>
		private unsafe void FillSchema()
		{
			foreach (ObbetecDbField field in command.ActiveReader.Fields)
			{
				UInt64 table_id = field.TableOrdinal;
				if (table_id == UInt64.MaxValue)
					continue;
				TABLE_SCHEMA table = (TABLE_SCHEMA)tables[table_id];
				if (table == null)
				{
					table = new TABLE_SCHEMA(&table_id);
					tables.Add(table_id, table);
					ntables++;
				}
				table.AddField(field);
			}
			foreach (TABLE_SCHEMA table in tables.Values)
				table.ReadDbSchema(command.Connection);
		}
	}
}
