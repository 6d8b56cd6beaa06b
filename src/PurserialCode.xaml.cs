/*
 * Shows and edits the serial numbers of one batch. The constructor keeps the batch id and stock
 * count. On Loaded, the batch's stored serials are read and one row is built for each piece in
 * stock. Save sends the grid's table to dbo.SaveBatchSerial and closes the window, and Escape acts
 * as Cancel.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarreDor.Common;
using KeyValuePair = GarreDor.Common.KeyValuePair;

namespace DetailGridView
{
    /// <summary>
    /// Interaction logic for PurserialCode.xaml: the serial numbers of one batch, one row for
    /// each piece in stock.
    /// </summary>
    public partial class PurserialCode : Window
    {
        private int Batchid;
        private int Stock;
        /// <summary>
        /// Built in PurserialCode_Loaded and bound to the grid, so grid edits land in its rows,
        /// which btnSave_Click then sends whole.
        /// </summary>
        private DataTable Serials;

        public PurserialCode(int Batchid, int Stock, int ProductCode, string ProductName)
        {
            InitializeComponent();
            this.Batchid = Batchid;
            this.Stock = Stock;
            this.Title = "Serial No : " + ProductName;
            this.Loaded += PurserialCode_Loaded;
            this.KeyDown += new KeyEventHandler(PurserialCode_KeyDown);
        }

        /// <summary>
        /// Fills Stock rows with the batch's stored serials; the rest stay blank.
        /// </summary>
        void PurserialCode_Loaded(object sender, RoutedEventArgs e)
        {
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@batchid", Batchid));
            DataTable stored = new DatabaseUtil().ExecuteDataSetProcedure("GetBatchSerial", cmds, false).Tables[0];
            Serials = new DataTable();
            Serials.Columns.Add("SerialNo");
            // Example: with Stock 3 and five stored serials, the first three are kept; with one
            // stored serial, it is followed by two blanks. A Stock of 0 or less gives no rows.
            for (int i = 0; i < Stock; i++)
            {
                Serials.Rows.Add(i < stored.Rows.Count ? stored.Rows[i]["SerialNo"].ToString() : "");
            }
            grdSerial.ItemsSource = Serials.DefaultView;
        }

        private void PurserialCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Raising Click runs btnCancel_Click, so Escape closes the window just as the
                // button does.
                this.btnCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Replaces the batch's stored list with the rows that are not blank.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Commits a row still being edited, so its value reaches Serials before the table is
            // sent.
            grdSerial.CommitEdit(DataGridEditingUnit.Row, true);
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@batchid", Batchid));
            cmds.Add(new KeyValuePair("@serials", Serials));
            new DatabaseUtil().ExecuteNonQueryProcedure("dbo.SaveBatchSerial", cmds);
            this.Close();
        }
    }
}
