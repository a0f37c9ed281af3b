/*
 * Row-updated event data whose Command property returns the base command cast to ObbetecCommand,
 * so any other command type throws InvalidCastException.
 */
using System.Data;
using System.Data.Common;

namespace Obbetec.Data.ObbetecClient
{
    public class ObbetecRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public ObbetecRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : 
            base(dataRow, command, statementType, tableMapping)
        {
        }

        public virtual new ObbetecCommand Command
        {
            get
            {
                return (ObbetecCommand)base.Command;
            }
        }
    }
}
