namespace GarreDor.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    public static class CommonUtil
    {
        /// <summary>
        /// The whole part of the number, 0 for blank or unreadable text.
        /// </summary>
        public static int ConvertToInt(string value)
        {
            return (int) ConvertToDecimal(value);
        }

        /// <summary>
        /// The number in the current culture, 0 for blank or unreadable text.
        /// </summary>
        public static decimal ConvertToDecimal(string value)
        {
            decimal result;
            return decimal.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// Rewrites a date, given in GlobalVariables.DateFormat or as the current culture writes
        /// it (a database date's ToString()), as yyyy-MM-dd, which DateTime.Parse reads in any
        /// culture. Other text is returned as it is.
        /// </summary>
        public static string GetDate(string value)
        {
            DateTime date;
            if (DateTime.TryParseExact(value, GlobalVariables.DateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) || DateTime.TryParse(value, out date))
            {
                return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Appends the exception, with the time, to ErrorLog.txt beside the program.
        /// </summary>
        public static void WriteErrorLog(Exception exception)
        {
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "ErrorLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + exception + Environment.NewLine);
        }

        /// <summary>
        /// Moves keyboard focus to the next field, as Tab would.
        /// </summary>
        public static void MoveNextField()
        {
            UIElement element = Keyboard.FocusedElement as UIElement;
            if (element != null)
            {
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// True when dbo.YearEnd marks the year's year-end done. Every caller passes false for
        /// the last flag.
        /// </summary>
        public static bool IsYearEndComplated(int tranYear, bool showMessage, bool flag)
        {
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@tranyear", tranYear));
            bool complete = (bool) new DatabaseUtil().ExecuteDataSetProcedure("IsYearEndComplated", cmds, false).Tables[0].Rows[0][0];
            if (complete && showMessage)
            {
                AppMessages.DisplayAlertMessage("Year End Completed for " + tranYear);
            }
            return complete;
        }

        /// <summary>
        /// False while dbo.TransFreeze holds a freeze for the type and code, else true.
        /// </summary>
        public static bool Transactionsfreeze(int type, int code, bool showMessage)
        {
            List<KeyValuePair> cmds = new List<KeyValuePair>();
            cmds.Add(new KeyValuePair("@freezetype", type));
            cmds.Add(new KeyValuePair("@freezecode", code));
            bool frozen = (bool) new DatabaseUtil().ExecuteDataSetProcedure("IsTransactionFrozen", cmds, false).Tables[0].Rows[0][0];
            if (frozen && showMessage)
            {
                AppMessages.DisplayAlertMessage("Transactions are frozen");
            }
            return !frozen;
        }
    }
}
