/*
 * Row-updating event data with an ObbetecCommand-typed Command. The setter writes through to the
 * base property, and the getter casts, throwing InvalidCastException if another command type was
 * stored.
 */
using System.Data;
using System.Data.Common;

namespace Obbetec.Data.ObbetecClient
{
    public class ObbetecRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public ObbetecRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : 
            base(dataRow, command, statementType, tableMapping)
        {
        }

        public virtual new ObbetecCommand Command
        {
            get
            {
                return (ObbetecCommand)base.Command;
            }
            set
            {
                base.Command = value;
            }
        }
    }
}
