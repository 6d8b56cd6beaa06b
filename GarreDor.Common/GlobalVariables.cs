namespace GarreDor.Common
{
    using System.Collections.Generic;
    using System.Data;
    using System.Resources;

    /// <summary>
    /// What the host program sets at log-in, read by every screen.
    /// </summary>
    public static class GlobalVariables
    {
        public static int companyCode;
        public static int UserId;
        public static int TranYear;
        public static string DateFormat = "dd/MM/yyyy";
        public static string DecimalFormat = "0.00";
        public static string ConnectionString;

        /// <summary>
        /// Captions of column names, from Strings.resx. A name without an entry gives null.
        /// </summary>
        public static readonly ResourceManager Provider = new ResourceManager("GarreDor.Common.Strings", typeof(GlobalVariables).Assembly);

        /// <summary>
        /// The key's value from dbo.Configuration, "" for a key that it doesn't hold.
        /// </summary>
        public static string GetConfiguration(string key)
        {
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@configkey", key));
            DataTable table = new DatabaseUtil().ExecuteDataSetProcedure("GetConfiguration", cmds, false).Tables[0];
            return table.Rows.Count > 0 ? table.Rows[0][0].ToString() : "";
        }
    }
}
