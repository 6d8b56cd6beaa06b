using System;
using System.Collections.Generic;
using System.Windows;
using GarreDor.Common;
using KeyValuePair = GarreDor.Common.KeyValuePair;

namespace Example
{
    /// <summary>
    /// A host's part: the log-in's GlobalVariables, then the batches of db/schema.sql in a batch
    /// grid and the first batch's details.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            GlobalVariables.ConnectionString = "Host=localhost;Username=detailgrid;Password=detailgrid;Database=detailgrid";
            GlobalVariables.companyCode = 1;
            GlobalVariables.UserId = 1;
            GlobalVariables.TranYear = DateTime.Today.Year;
            GlobalVariables.DateFormat = "dd/MM/yyyy";
            InitializeComponent();
            // IsReport is set in the XAML, before ItemData, as DetailInfo needs.
            this.batches.ItemData = new DatabaseUtil().ExecuteDataSetProcedure("GetBatchList", new List<KeyValuePair>(), false).Tables[0];
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@batchid", 1));
            this.detail.ItemData = new DatabaseUtil().ExecuteDataSetProcedure("getBatchDtl", cmds, false).Tables[0];
        }
    }
}
