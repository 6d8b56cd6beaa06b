namespace GarreDor.Common
{
    using System.Data;

    public static class DataClass
    {
        /// <summary>
        /// An empty table in the shape that dbo.UpdateMastersauditDtl reads, one row a change.
        /// </summary>
        public static DataTable CreateMasterAuditTable()
        {
            DataTable table = new DataTable("MasterAudit");
            foreach (string column in new string[] { "CompanyID", "MenuCode", "MasterCode", "Variables", "OldValue", "NewValue", "UserID", "systemName", "RefOldValue", "RefNewValue", "Action", "EntryFrom" })
            {
                table.Columns.Add(column);
            }
            return table;
        }
    }
}
