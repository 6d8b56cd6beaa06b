namespace TextBoxWatermarked
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A TextBox that selects its whole text when it takes keyboard focus, while SelectAll is true.
    /// </summary>
    public class TextBoxWatermarked : TextBox
    {
        public new bool SelectAll { get; set; }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (this.SelectAll)
            {
                base.SelectAll();
            }
        }
    }
}
