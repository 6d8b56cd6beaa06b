/*
 * Edits one product batch in a WPF window: its sale rates, godown, blocked quantity, allow-sales
 * flag and two quantity-plus-free offers with a date range. On load, Loaddetails fills the boxes
 * from the GetOffer and getBatchDtl procedures, and the batch row also sets TotalQty and MustMRP,
 * which ValidateValue later checks. Saving runs in a fixed order: ValidateValue rewrites blank
 * numeric boxes as "0", isChanged re-reads the database and compares, then SaveOffer, any audit
 * rows and SaveProdRate are written. isChanged shares its findings with btnSave_Click through the
 * _AuditDetail list and the InsertopeningStock flag. Every close, from Cancel, Escape or a
 * finished save, raises OfferFinished from the Closing handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GarreDor.Common;
using System.Data;
using System.Windows.Threading;
using KeyValuePair = GarreDor.Common.KeyValuePair;

namespace DetailGridView
{
    /// <summary>
    /// Interaction logic for OfferWindow.xaml
    /// </summary>
    public partial class OfferWindow : Window
    {
        /// <summary>
        /// Has no parameters, so OfferFinished subscribers learn only that the window is closing,
        /// not whether anything was saved.
        /// </summary>
        public delegate void OfferFinishedEventHandler();
        int ProductCode;
        int CompanyCode;
        string ProductName;
        /// <summary>
        /// Batch primary key used in every procedure call; 0 means no batch, and Loaddetails then
        /// loads nothing.
        /// </summary>
        private int Batchid;
        private string Batch;
        /// <summary>
        /// Public and left null until a save passes validation and the change check; it then holds
        /// the offer values just sent to SaveOffer.
        /// </summary>
        public OfferData data;
        /// <summary>
        /// Comes from the product's Prod_MustMRP column ("1" means true); when false, ValidateValue
        /// accepts a zero or empty MRP.
        /// </summary>
        private Boolean MustMRP = true;
         /// <summary>
         /// Stock available for blocking, set by Loaddetails as batch quantity minus due quantity;
         /// the blocked-quantity check in ValidateValue compares against it.
         /// </summary>
         decimal TotalQty = 0;
         /// <summary>
         /// Filled by isChanged with (variable, new value, old value) entries; btnSave_Click turns
         /// each entry into one master audit row.
         /// </summary>
         private List<KeyValuePair> _AuditDetail;
         /// <summary>
         /// Set by isChanged when a rate, discount or godown differs from the stored batch;
         /// btnSave_Click sends it to SaveProdRate as "1" or "0".
         /// </summary>
         bool InsertopeningStock = false;
         public event OfferFinishedEventHandler OfferFinished;
         /// <summary>
         /// Only stores the arguments and wires the handlers; no database work happens until Loaded
         /// fires, so the controls are still empty right after construction.
         /// </summary>
         public OfferWindow(int CompanyCode,int ProductCode,String ProductName,int Batchid,string Batch)
        {
            InitializeComponent();
            this.CompanyCode  = CompanyCode;
            this.ProductCode = ProductCode;
            this.Batchid = Batchid;
            this.Batch = Batch;
            this.ProductName = ProductName;
            this.Closing +=OfferWindow_Closing;
            this.Loaded += OfferWindow_Loaded;
            this.KeyDown += new KeyEventHandler(OfferWindow_KeyDown);
            _AuditDetail = new List<KeyValuePair>();
        }

         /// <summary>
         /// Runs once the XAML controls exist. It puts today's date in both date pickers first so
         /// that Loaddetails can overwrite them with any stored offer dates.
         /// </summary>
         void OfferWindow_Loaded(object sender, RoutedEventArgs e)
         {
             lblBatch.Text = Batch.ToString();
             lblProduct.Text = ProductName.ToString();
             this.dtfrom.DateFormat = GlobalVariables.DateFormat;
             this.dtto.DateFormat = GlobalVariables.DateFormat;
             dtfrom.Text = DateTime.Today.ToString(GlobalVariables.DateFormat);
             dtto.Text = DateTime.Today.ToString(GlobalVariables.DateFormat);
             // Reset here so that, for batch 0 or a missing batch row, ValidateValue sees zero
             // stock.
             TotalQty = 0;
             // Loaddetails runs after the date defaults so that stored offer dates win over today.
             Loaddetails();
             this.dtfrom.Focus();
         }
         /// <summary>
         /// Loads the stored offer, the batch details and the godown list into the controls, then
         /// locks the rate boxes if the DntRateProdMast setting is "1". Each lookup fills only its
         /// own controls, so a batch with no offer row keeps today's dates and empty offer boxes.
         /// </summary>
         private void Loaddetails()
         {
             
             // With no batch id the method leaves early, which also skips the DntRateProdMast lock
             // further down, so the rate boxes stay editable.
             if (Batchid == 0)
             {
                 return;
             }
             DateTime dtf, dtt;
             string strDateFormat = GlobalVariables.DateFormat;
             List<KeyValuePair> cmds = new List<KeyValuePair>();
                cmds.Add(new KeyValuePair("@off_batchid", Batchid));
                cmds.Add(new KeyValuePair("@off_prodCode", ProductCode));
                cmds.Add(new KeyValuePair("@Off_Basedon", "B"));
               // The offer is keyed by batch, product and basis "B"; isChanged repeats this same
               // lookup, so the two parameter sets must stay identical.
               DataSet ds = new DatabaseUtil().ExecuteDataSetProcedure("GetOffer", cmds, false);
               if (ds.Tables[0].Rows.Count > 0)
              {
                   txtoff1qty.Text = ds.Tables[0].Rows[0]["off_offer1qty"].ToString();
                   txtoff1fqty.Text = ds.Tables[0].Rows[0]["off_offer1fqty"].ToString();
                   txtoff2qty.Text = ds.Tables[0].Rows[0]["off_offer2qty"].ToString();
                   txtoff2fqty.Text = ds.Tables[0].Rows[0]["off_offer2fqty"].ToString();
                   txtoff1dis.Text = ds.Tables[0].Rows[0]["off_offer1Dis"].ToString();
                   txtoff2disc.Text = ds.Tables[0].Rows[0]["off_offer2Dis"].ToString();
                   // Stored dates go through CommonUtil.GetDate, then DateTime.Parse, then
                   // GlobalVariables.DateFormat, so the text matches what isChanged later rebuilds
                   // the same way and compares.
                   dtf = DateTime.Parse(CommonUtil.GetDate(ds.Tables[0].Rows[0]["off_Fromdt"].ToString()));
                   dtt = DateTime.Parse(CommonUtil.GetDate(ds.Tables[0].Rows[0]["off_todt"].ToString()));
                   dtfrom.Text = dtf.ToString(strDateFormat);
                   dtto.Text = dtt.ToString(strDateFormat);
               }
              // The parameter list is reused for each procedure call, so it must be cleared before
              // each new set of parameters.
              cmds.Clear();
              cmds.Add(new KeyValuePair("@batchid", Batchid));
              DataSet dsbatch = new DatabaseUtil().ExecuteDataSetProcedure("getBatchDtl", cmds, false);
              // All batch-dependent controls, including the godown combo, are filled only when
              // getBatchDtl returns a row.
              if (dsbatch.Tables[0].Rows.Count > 0)
              {
                  txtsalesrate.Text = dsbatch.Tables[0].Rows[0]["Bat_salerate"].ToString();
                  txtpurchaserate.Text = dsbatch.Tables[0].Rows[0]["bat_purrate"].ToString();
                  txtmrp.Text = dsbatch.Tables[0].Rows[0]["bat_MRp"].ToString();
                  // Provisional value; both branches below overwrite it.
                  TotalQty = CommonUtil.ConvertToDecimal(dsbatch.Tables[0].Rows[0]["bat_qty"].ToString());
                  // A non-zero due quantity is subtracted. Example: bat_qty 100 and Bat_Dueqty 20
                  // show "Total Qty :100 Due Qty :20" and give TotalQty 80.
                  if (CommonUtil.ConvertToDecimal(dsbatch.Tables[0].Rows[0]["Bat_Dueqty"].ToString()) != 0)
                  {
                      txtStockQty.Text = "Total Qty :" + dsbatch.Tables[0].Rows[0]["bat_qty"].ToString() + " Due Qty :" + dsbatch.Tables[0].Rows[0]["Bat_Dueqty"].ToString();
                      TotalQty = CommonUtil.ConvertToDecimal(dsbatch.Tables[0].Rows[0]["bat_qty"].ToString())- CommonUtil.ConvertToDecimal(dsbatch.Tables[0].Rows[0]["Bat_Dueqty"].ToString());
                  }
                  else
                  {
                      txtStockQty.Text = "Total Qty :" + dsbatch.Tables[0].Rows[0]["bat_qty"].ToString();
                      TotalQty = CommonUtil.ConvertToDecimal(dsbatch.Tables[0].Rows[0]["bat_qty"].ToString());
                  }
                  txtBlockedQty.Text = dsbatch.Tables[0].Rows[0]["Bat_blockedQty"].ToString();
                  txtBatchId.Text = "ID :" + dsbatch.Tables[0].Rows[0]["bat_batchid"].ToString();
                  // The bit column is compared as the string "True", so any other text leaves the
                  // box unchecked; isChanged uses the same test.
                  chkallowsales.IsChecked = (dsbatch.Tables[0].Rows[0]["bat_allowsales"].ToString() == "True" ? true : false);
                  this.txtptr.Text = dsbatch.Tables[0].Rows[0]["Bat_PTR"].ToString();
                  this.txtpts.Text = dsbatch.Tables[0].Rows[0]["Bat_PTS"].ToString();
                  // MustMRP is true only when Prod_MustMRP reads exactly "1".
                  this.MustMRP= (dsbatch.Tables[0].Rows[0]["Prod_MustMRP"].ToString() == "1" ? true : false);
                  this.txtsaldisc.Text = dsbatch.Tables[0].Rows[0]["Bat_Saldisc"].ToString();
                  
                   // The godown list is requested with GodownID "0" for the current company. Its
                   // selection is taken from the batch's Bat_Godownid, as text, matching
                   // Godown_Code through SelectedValuePath.
                   cmds.Clear();
                   cmds.Add(new KeyValuePair("@GodownID", "0"));
                   cmds.Add(new KeyValuePair("@companyid", GlobalVariables.companyCode));
                   DataSet dsstk = new DatabaseUtil().ExecuteDataSetProcedure("getGodownMast", cmds, false);
                   if (dsstk != null && dsstk.Tables.Count >= 0)
                   {
                       DataTable dtstk = dsstk.Tables[0];
                       cbogodown.ItemsSource = dtstk.DefaultView;
                       cbogodown.DisplayMemberPath = "Godown_Name";
                       cbogodown.SelectedValuePath = "Godown_Code";
                       // The value is a string, and isChanged compares the selection's ToString
                       // with the same column, so the round trip only works while Godown_Code
                       // renders the same way.
                       cbogodown.SelectedValue= dsbatch.Tables[0].Rows[0]["Bat_Godownid"].ToString();
                   }

              }

              //Dont allow to change the mast data
              if (GlobalVariables.GetConfiguration("DntRateProdMast").Equals("1"))
              { //stop rate update
                  this.txtsalesrate.IsEnabled = false;
                  this.txtpurchaserate.IsEnabled = false;
                  this.txtmrp.IsEnabled = false;
                  this.txtpts.IsEnabled = false;
                  this.txtptr.IsEnabled = false;
                  this.txtsaldisc.IsEnabled = false;
              }
            

        }
        /// <summary>
        /// Every close raises OfferFinished, whether or not a save happened, so subscribers cannot
        /// use it to tell a save from a cancel.
        /// </summary>
        void OfferWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.RaiseOfferFinishedEvent();
        }

        /// <summary>
        /// Keyboard shortcuts: Escape acts as Cancel and F3 as Save. Raising the buttons'
        /// ClickEvent runs the same click handlers as a mouse click, so validation still applies.
        /// </summary>
        private void OfferWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.btnCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            else if (e.Key == Key.F3)
            {
                this.btnSave.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The order matters: ValidateValue normalises and checks the inputs, isChanged decides
        /// whether anything differs and prepares the audit list and opening-stock flag, and only
        /// then are the offer, the audit rows and the batch rates written and the window closed.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            if (!this.ValidateValue())
            {
                return;
            }
            // These re-read the boxes that ValidateValue has just rewritten, so blanks are already
            // "0" here.
            decimal Off1Qty = string.IsNullOrEmpty(txtoff1qty.Text) || string.IsNullOrWhiteSpace(txtoff1qty.Text) ? 0 : decimal.Parse(txtoff1qty.Text);
            decimal Off1FQty = string.IsNullOrEmpty(txtoff1fqty.Text) || string.IsNullOrWhiteSpace(txtoff1fqty.Text) ? 0 : decimal.Parse(txtoff1fqty.Text);
            decimal Off2Qty = string.IsNullOrEmpty(txtoff2qty.Text) || string.IsNullOrWhiteSpace(txtoff2qty.Text) ? 0 : decimal.Parse(txtoff2qty.Text);
            decimal Off2FQty = string.IsNullOrEmpty(txtoff2fqty.Text) || string.IsNullOrWhiteSpace(txtoff2fqty.Text) ? 0 : decimal.Parse(txtoff2fqty.Text);
            decimal Off1Dis = string.IsNullOrEmpty(txtoff1dis.Text) || string.IsNullOrWhiteSpace(txtoff1dis.Text) ? 0 : decimal.Parse(txtoff1dis.Text);
            decimal Off2Dis = string.IsNullOrEmpty(txtoff2disc.Text) || string.IsNullOrWhiteSpace(txtoff2disc.Text) ? 0 : decimal.Parse(txtoff2disc.Text);
            // Cleared before isChanged, which sets it again from the database comparison.
            InsertopeningStock = false;
            // When nothing differs from the database, the user is warned and nothing is written;
            // the window stays open.
            if (!isChanged())
            {
                AppMessages.DisplayMessage("Warning", "Warning", "No Changes to Update  ");
                return;
            }
            // Offer quantities and discounts are sent as decimal text and dates as the picker text
            // in GlobalVariables.DateFormat; basis "B" matches the lookups in Loaddetails and
            // isChanged.
            data = new OfferData();
            data.BatchCode = Batchid;
            data.ProductCode = ProductCode;
            data.off1Qty = Off1Qty.ToString();
            data.off1Free = Off1FQty.ToString();
            data.off2Qty = Off2Qty.ToString();
            data.off2Free = Off2FQty.ToString();
            data.frmDate = dtfrom.Text.ToString();
            data.todate = dtto.Text.ToString();
            data.CompanyCode = CompanyCode;
            data.Basedon = "B";
            data.BlnActive = this.chkallowsales.IsChecked == true ? true : false;
            data.off1disc = Off1Dis.ToString();
            data.off2disc = Off2Dis.ToString();
            // The offer is saved on every accepted save, even when only a rate or the godown
            // changed.
            SaveData sdc = new SaveData(1);
            sdc.SaveOffer(data);

            // isChanged adds at most one entry before returning, and only for blocked quantity,
            // allow-sales or the offer, so a rate or godown change writes no audit row.
            if (_AuditDetail.Count > 0)
            {
                // One audit row per entry: OldValue takes the pair's BasedOn and NewValue its
                // Value, and the batch id and batch label go in the reference columns.
                DataTable dtkeyValue = DataClass.CreateMasterAuditTable();
                foreach (KeyValuePair kp in _AuditDetail)
                {
                    DataRow dr = dtkeyValue.NewRow();
                    dr["CompanyID"] = GlobalVariables.companyCode;
                    dr["MenuCode"] = "102";
                    dr["MasterCode"] = ProductCode;
                    dr["Variables"] = kp.Name;
                    dr["OldValue"] = kp.BasedOn;
                    dr["NewValue"] = kp.Value;
                    dr["UserID"] = GlobalVariables.UserId;
                    dr["systemName"] = System.Environment.MachineName;
                    dr["RefOldValue"] = Batchid;
                    dr["RefNewValue"] = lblBatch.Text;
                    dr["Action"] = "Edit";
                    dr["EntryFrom"] = "102";
                    dtkeyValue.Rows.Add(dr);
                }
                // The whole audit table is passed as the single @TranDt parameter, together with
                // the company id.
                List<KeyValuePair> cmd = new List<KeyValuePair>();
                cmd.Add(new KeyValuePair("@TranDt", dtkeyValue));
                cmd.Add(new KeyValuePair("@companyid", GlobalVariables.companyCode));
                DatabaseUtil db = new DatabaseUtil();
                db.ExecuteNonQueryProcedure("dbo.UpdateMastersauditDtl", null, cmd);
            }

            {
                // The batch rates are written on every accepted save, after the offer and audit.
                // The InsertOPening flag tells SaveProdRate whether a rate, discount or godown
                // changed.
                List<KeyValuePair> Upcmds = new List<KeyValuePair>();
                Upcmds.Add(new KeyValuePair("@batchid", Batchid));
                Upcmds.Add(new KeyValuePair("@mrp", CommonUtil.ConvertToDecimal(txtmrp.Text)));
                Upcmds.Add(new KeyValuePair("@Srate", CommonUtil.ConvertToDecimal(txtsalesrate.Text)));
                Upcmds.Add(new KeyValuePair("@Prate", CommonUtil.ConvertToDecimal(txtpurchaserate.Text)));
                Upcmds.Add(new KeyValuePair("@allowsales", chkallowsales.IsChecked));
                // An empty godown selection is sent as "1".
                Upcmds.Add(new KeyValuePair("@godownid", cbogodown.SelectedValue == null ? "1" : cbogodown.SelectedValue.ToString()));
                Upcmds.Add(new KeyValuePair("@PTR", CommonUtil.ConvertToDecimal(txtptr.Text)));
                Upcmds.Add(new KeyValuePair("@PTS", CommonUtil.ConvertToDecimal(txtpts.Text)));
                Upcmds.Add(new KeyValuePair("@SalDisc", CommonUtil.ConvertToDecimal(txtsaldisc.Text)));
                Upcmds.Add(new KeyValuePair("@blockedQty", CommonUtil.ConvertToDecimal(txtBlockedQty.Text)));
                Upcmds.Add(new KeyValuePair("@tranyear", GlobalVariables.TranYear));
                Upcmds.Add(new KeyValuePair("@companycode", GlobalVariables.companyCode));
                Upcmds.Add(new KeyValuePair("@SystemName", System.Environment.MachineName));
                Upcmds.Add(new KeyValuePair("@Userid", GlobalVariables.UserId));
                Upcmds.Add(new KeyValuePair("@InsertOPening", InsertopeningStock==true ? "1" : "0"));
                new DatabaseUtil().ExecuteNonQueryProcedure("dbo.SaveProdRate", Upcmds);
                // Closing here fires OfferWindow_Closing, which raises OfferFinished.
                this.Close();
            }
        }
        /// <summary>
        /// Re-reads the batch and offer from the database and compares them with the form text,
        /// returning on the first difference found. Changes to rates, discounts or godown set
        /// InsertopeningStock, while changes to blocked quantity, allow-sales or the offer add one
        /// audit entry. If the batch row is missing, it returns false.
        /// </summary>
        private bool isChanged()
        {
            // Reset on each call, so a save attempt that changed nothing leaves no audit entries
            // or flag from an earlier attempt.
            _AuditDetail.Clear();
            bool isChanged = false;
            InsertopeningStock = false;
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@batchid", Batchid));
            DataSet dsbatch = new DatabaseUtil().ExecuteDataSetProcedure("getBatchDtl", cmds, false);
            if (dsbatch.Tables[0].Rows.Count > 0)
            {
                // The comparisons are plain string comparisons, so "10" against a stored "10.00"
                // counts as a change. These fields are compared in the same order in which the
                // database values were loaded.
                if (txtsalesrate.Text != dsbatch.Tables[0].Rows[0]["Bat_salerate"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }

                if (txtpurchaserate.Text != dsbatch.Tables[0].Rows[0]["bat_purrate"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }

                if (txtmrp.Text != dsbatch.Tables[0].Rows[0]["bat_MRp"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }
                if (txtptr.Text != dsbatch.Tables[0].Rows[0]["Bat_PTR"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }
                if (txtpts.Text != dsbatch.Tables[0].Rows[0]["Bat_PTS"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }

                if (txtsaldisc.Text != dsbatch.Tables[0].Rows[0]["Bat_Saldisc"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }
                // With no godown selected, "1" is compared, as the save sends it.
                if ((cbogodown.SelectedValue ?? "1").ToString() != dsbatch.Tables[0].Rows[0]["Bat_Godownid"].ToString())
                {
                    InsertopeningStock = true;
                    return true;
                }
                // From here on, a difference adds an audit entry instead of setting
                // InsertopeningStock. The new text comes before the stored value.
                if (txtBlockedQty.Text != dsbatch.Tables[0].Rows[0]["Bat_blockedQty"].ToString())
                {
                    _AuditDetail.Add(new KeyValuePair("BatchblockedQty", txtBlockedQty.Text.ToString(), dsbatch.Tables[0].Rows[0]["Bat_blockedQty"].ToString()));
                    return true;
                }
                // The stored flag is read with the same "True" string test that Loaddetails used
                // to tick the box.
                if (chkallowsales.IsChecked != (dsbatch.Tables[0].Rows[0]["bat_allowsales"].ToString() == "True" ? true : false))
                {
                    _AuditDetail.Add(new KeyValuePair("BatchAllowSales", chkallowsales.IsChecked, dsbatch.Tables[0].Rows[0]["bat_allowsales"].ToString()));
                    return true;
                }
                
                // Unlike the batch fields, all offer fields are compared before deciding, so a
                // single audit entry can describe several offer edits at once.
                bool isOfferChanged = false;

                List<KeyValuePair> cmds1 = new List<KeyValuePair>();
                cmds1.Add(new KeyValuePair("@off_batchid", Batchid));
                cmds1.Add(new KeyValuePair("@off_prodCode", ProductCode));
                cmds1.Add(new KeyValuePair("@Off_Basedon", "B"));
                DataSet ds = new DatabaseUtil().ExecuteDataSetProcedure("GetOffer", cmds1, false);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (txtoff1qty.Text != ds.Tables[0].Rows[0]["off_offer1qty"].ToString())
                    {
                        isOfferChanged = true;
                    }
                    if (txtoff1fqty.Text != ds.Tables[0].Rows[0]["off_offer1fqty"].ToString())
                    {
                        isOfferChanged = true;
                    }
                    if (txtoff2qty.Text != ds.Tables[0].Rows[0]["off_offer2qty"].ToString())
                    {
                        isOfferChanged = true;
                    }
                    if (txtoff2fqty.Text != ds.Tables[0].Rows[0]["off_offer2fqty"].ToString())
                    {
                        isOfferChanged = true;
                    }
                    if (txtoff1dis.Text != ds.Tables[0].Rows[0]["off_offer1Dis"].ToString())
                    {
                        isOfferChanged = true;
                    }
                    if (txtoff2disc.Text != ds.Tables[0].Rows[0]["off_offer2Dis"].ToString())
                    {
                        isOfferChanged = true;
                    }

                    // Stored dates are rebuilt with GetDate, Parse and DateFormat, exactly as
                    // Loaddetails displayed them, so untouched pickers compare equal.
                    DateTime dtf = DateTime.Parse(CommonUtil.GetDate(ds.Tables[0].Rows[0]["off_Fromdt"].ToString()));
                    DateTime dtt = DateTime.Parse(CommonUtil.GetDate(ds.Tables[0].Rows[0]["off_todt"].ToString()));
                    if (dtfrom.Text != dtf.ToString(GlobalVariables.DateFormat))
                    {
                        isOfferChanged = true;
                    }
                    if (dtto.Text != dtt.ToString(GlobalVariables.DateFormat))
                    {
                        isOfferChanged = true;
                    }

                    // Builds before and after summaries in one format. Example: offer 1 of 10+1
                    // with no discount and offer 2 of 20+3 with discount 5 give "Off1 :10+1 Off2
                    // :20+3[5] From :<from> To :<to>". A discount appears in brackets only when it
                    // is above zero.
                    if (isOfferChanged)
                    {
                        var strHistory = "Off1 :" + ds.Tables[0].Rows[0]["off_offer1qty"].ToString() + "+" +
                                         ds.Tables[0].Rows[0]["off_offer1fqty"].ToString();
                        if (CommonUtil.ConvertToDecimal(ds.Tables[0].Rows[0]["off_offer1Dis"].ToString()) > 0)
                        {
                            strHistory = strHistory + "[" + ds.Tables[0].Rows[0]["off_offer1Dis"].ToString() + "]";
                        }
                        strHistory = strHistory + " Off2 :" + ds.Tables[0].Rows[0]["off_offer2qty"].ToString() + "+" +
                                     ds.Tables[0].Rows[0]["off_offer2fqty"].ToString();
                        if (CommonUtil.ConvertToDecimal(ds.Tables[0].Rows[0]["off_offer2Dis"].ToString()) > 0)
                        {
                            strHistory = strHistory + "[" + ds.Tables[0].Rows[0]["off_offer2Dis"].ToString() + "]";
                        }
                        strHistory = strHistory + " From :" + dtf.ToString(GlobalVariables.DateFormat) + " To :" +
                                     dtt.ToString(GlobalVariables.DateFormat);

                        // The new summary is built from the form text; the dates are taken as
                        // typed rather than reformatted.
                        var strNew = "Off1 :" + txtoff1qty.Text + "+" + txtoff1fqty.Text;
                        if (CommonUtil.ConvertToDecimal(txtoff1dis.Text) > 0)
                        {
                            strNew = strNew + "[" + txtoff1dis.Text + "]";
                        }
                        strNew = strNew + " Off2 :" + txtoff2qty.Text + "+" + txtoff2fqty.Text;
                        if (CommonUtil.ConvertToDecimal(txtoff2disc.Text) > 0)
                        {
                            strNew = strNew + "[" + txtoff2disc.Text + "]";
                        }
                        strNew = strNew + " From :" + dtfrom.Text + " To :" + dtto.Text;
                        _AuditDetail.Add(new KeyValuePair("BatchOffer",strNew,strHistory));
                        return true;
                    }
                }
                else
                {
                    // With no stored offer, only a non-zero quantity in either offer counts as
                    // new; all-zero offers fall through to return false.
                    if (CommonUtil.ConvertToDecimal(txtoff1qty.Text) > 0 || CommonUtil.ConvertToDecimal(txtoff2qty.Text) > 0)
                    {
                        // An empty old value marks this audit entry as a newly created offer.
                        string strHistory = "";

                        var strNew = "Off1 :" + txtoff1qty.Text + "+" + txtoff1fqty.Text;
                        if (CommonUtil.ConvertToDecimal(txtoff1dis.Text) > 0)
                        {
                            strNew = strNew + "[" + txtoff1dis.Text + "]";
                        }
                        strNew = strNew + " Off2 :" + txtoff2qty.Text + "+" + txtoff2fqty.Text;
                        if (CommonUtil.ConvertToDecimal(txtoff2disc.Text) > 0)
                        {
                            strNew = strNew + "[" + txtoff2disc.Text + "]";
                        }
                        strNew = strNew + " From :" + dtfrom.Text + " To :" + dtto.Text;
                        _AuditDetail.Add(new KeyValuePair("BatchOffer", strNew, strHistory));
                        return true;
                    }
                }

            }
            return isChanged;
        }
        /// <summary>
        /// Pressing Enter in a text box moves to the next field through CommonUtil.MoveNextField;
        /// other keys pass through untouched.
        /// </summary>
        private void txt_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {

                CommonUtil.MoveNextField();
            }
        }
      
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one message and, for
        /// some fields, focusing the box at fault. As a side effect, blank offer and rate boxes are
        /// rewritten as "0", before isChanged compares them.
        /// </summary>
        private Boolean ValidateValue()
        {
            Boolean isvalid = true;
            decimal Off1Qty = string.IsNullOrEmpty(txtoff1qty.Text) || string.IsNullOrWhiteSpace(txtoff1qty.Text) ? 0 : decimal.Parse(txtoff1qty.Text);
            decimal Off1FQty = string.IsNullOrEmpty(txtoff1fqty.Text) || string.IsNullOrWhiteSpace(txtoff1fqty.Text) ? 0 : decimal.Parse(txtoff1fqty.Text);
            decimal Off2Qty = string.IsNullOrEmpty(txtoff2qty.Text) || string.IsNullOrWhiteSpace(txtoff2qty.Text) ? 0 : decimal.Parse(txtoff2qty.Text);
            decimal Off2FQty = string.IsNullOrEmpty(txtoff2fqty.Text) || string.IsNullOrWhiteSpace(txtoff2fqty.Text) ? 0 : decimal.Parse(txtoff2fqty.Text);
            decimal Off1Dis = string.IsNullOrEmpty(txtoff1dis.Text) || string.IsNullOrWhiteSpace(txtoff1dis.Text) ? 0 : decimal.Parse(txtoff1dis.Text);
            decimal Off2Dis = string.IsNullOrEmpty(txtoff2disc.Text) || string.IsNullOrWhiteSpace(txtoff2disc.Text) ? 0 : decimal.Parse(txtoff2disc.Text);
            // Blocked quantity goes through CommonUtil.ConvertToDecimal, while the offer and rate
            // boxes use decimal.Parse.
            decimal BlockedQty = string.IsNullOrEmpty(txtBlockedQty.Text) || string.IsNullOrWhiteSpace(txtBlockedQty.Text) ? 0 : CommonUtil.ConvertToDecimal(txtBlockedQty.Text);

            // Normalised text is written back. For example, a blank offer quantity becomes "0",
            // and it is this text that isChanged compares and SaveOffer receives.
            txtoff1qty.Text = Off1Qty.ToString();
            txtoff1fqty.Text = Off1FQty.ToString();
            txtoff2qty.Text = Off2Qty.ToString();
            txtoff2fqty.Text = Off2FQty.ToString();
            decimal PurRate = string.IsNullOrEmpty(txtpurchaserate.Text) || string.IsNullOrWhiteSpace(txtpurchaserate.Text) ? 0 : decimal.Parse(txtpurchaserate.Text);
            decimal SalRate = string.IsNullOrEmpty(txtsalesrate.Text) || string.IsNullOrWhiteSpace(txtsalesrate.Text) ? 0 : decimal.Parse(txtsalesrate.Text);
            decimal MRP = string.IsNullOrEmpty(txtmrp.Text) || string.IsNullOrWhiteSpace(txtmrp.Text) ? 0 : decimal.Parse(txtmrp.Text);

            txtpurchaserate.Text = PurRate.ToString();
            txtsalesrate.Text = SalRate.ToString();
            txtmrp.Text = MRP.ToString();

            // A blocked quantity of 0 is never checked. Example: with TotalQty 80, a blocked
            // quantity of 80 passes and 81 fails.
            if (BlockedQty != 0 && TotalQty < BlockedQty)
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Blocked Qty Should be less than Total Qty ( " + TotalQty + " )");
                txtBlockedQty.Focus();
                return isvalid;
            }

            
            if (string.IsNullOrEmpty(dtfrom.Text))
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Enter valid From Date");
                return isvalid;
            }
            if (string.IsNullOrEmpty(dtto.Text))
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Enter valid To Date");
                return isvalid;
            }
            // Both dates go through CommonUtil.GetDate before parsing; equal dates pass, so a
            // one-day offer is allowed.
            DateTime dtf = DateTime.Parse(CommonUtil.GetDate(dtfrom.Text.ToString()));
            DateTime dtt = DateTime.Parse(CommonUtil.GetDate(dtto.Text.ToString()));
            if (dtf > dtt)
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Select valid Date");
                return isvalid;
            }
            // An offer quantity needs either a free quantity or a discount. Example: Off1Qty 10
            // with free 0 and discount 0 is rejected, while 10 with free 1 passes.
            if (Off1Qty > 0)
            {
                if (Off1FQty == 0 && Off1Dis == 0)
                {
                    isvalid = false;
                    AppMessages.DisplayErrorMessage(this, "Enter valid Offer qty/Scheme Discount");
                    txtoff1fqty.SelectAll = true;
                    this.txtoff1fqty.Focus();
                    return isvalid;
                }
            }
            if (Off2Qty > 0)
            {
                if (Off2FQty == 0 && Off2Dis == 0)
                {
                    isvalid = false;
                    AppMessages.DisplayErrorMessage(this, "Enter valid Offer qty/Scheme Discount");
                    txtoff2fqty.SelectAll = true;
                    this.txtoff2fqty.Focus();
                    return isvalid;
                }
            }
            // The reverse rule: a free quantity or discount without a quantity is rejected.
            // Example: Off1Qty 0 with free 2 is rejected.
            if (Off1Qty == 0)
            {
                if (Off1FQty != 0 || Off1Dis != 0)
                {
                    isvalid = false;
                    AppMessages.DisplayErrorMessage(this, "Enter valid Qty 1  ");
                    txtoff1qty.SelectAll = true;
                    this.txtoff1qty.Focus();
                    return isvalid;
                }
            }
            if (Off2Qty == 0)
            {
                if (Off2FQty != 0 || Off2Dis != 0)
                {
                    isvalid = false;
                    AppMessages.DisplayErrorMessage(this, "Enter valid Qty 2");
                    txtoff2qty.SelectAll = true;
                    this.txtoff2qty.Focus();
                    return isvalid;
                }
            }

            // The purchase and sales rates must be non-zero. The emptiness test cannot fail here,
            // because these boxes were rewritten above.
            if (string.IsNullOrEmpty(txtpurchaserate.Text) || PurRate == 0)
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Enter valid Purchase Rate");
                return isvalid;
            }


            if (string.IsNullOrEmpty(txtsalesrate.Text) || SalRate == 0)
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Enter valid Sales Rate");
                return isvalid;
            }



            // A zero MRP is an error only when MustMRP is set; otherwise it passes, and the MRP
            // against sales rate check below is skipped.
            if (string.IsNullOrEmpty(txtmrp.Text) || MRP == 0)
            {
                if (this.MustMRP)
                {
                    isvalid = false;
                    AppMessages.DisplayErrorMessage(this, "Enter valid MRP");
                    return isvalid;
                }
            }

            // A sale rate equal to the purchase rate passes; only a lower one is rejected.
            if (SalRate < PurRate)
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "Sale Rate Should be Greater than Purchase Rate");
                return isvalid;
            }

            // Example: MRP 100 with sales rate 110 fails, MRP 0 passes, and an MRP equal to the
            // sales rate passes.
            if (MRP < SalRate && MRP > 0)
            {
                isvalid = false;
                AppMessages.DisplayErrorMessage(this, "MRP Should be Greater than Sales Rate");
                return isvalid;
            }
            // PTR must be at least PTS. Example: PTR 90 with PTS 95 fails, and equal values pass.
            if (CommonUtil.ConvertToDecimal(txtptr.Text) < CommonUtil.ConvertToDecimal(txtpts.Text))
            {
                isvalid = false;
                AppMessages.DisplayAlertMessage("PTR must greater or equal to PTS Rate is " + txtpts.Text.ToString());
                return isvalid;
            }

           
            return isvalid;
        }

        
        /// <summary>
        /// Invokes OfferFinished only when at least one handler is attached; it is called from the
        /// Closing handler.
        /// </summary>
        public void RaiseOfferFinishedEvent()
        {
            if (this.OfferFinished != null)
            {
                
                OfferFinished();
            }
        }
    }
}
