namespace TextBoxWatermarked
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A text box for a date. On losing focus, text that reads as a date (by DateFormat, else by
    /// the current culture) is rewritten in DateFormat, and any other text is cleared.
    /// </summary>
    public class DateControl : TextBox
    {
        private string dateFormat = "dd/MM/yyyy";

        public string DateFormat
        {
            get
            {
                return this.dateFormat;
            }
            set
            {
                this.dateFormat = value;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            DateTime date;
            if (DateTime.TryParseExact(this.Text, this.DateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) || DateTime.TryParse(this.Text, out date))
            {
                this.Text = date.ToString(this.DateFormat);
            }
            else
            {
                this.Text = "";
            }
        }
    }
}
