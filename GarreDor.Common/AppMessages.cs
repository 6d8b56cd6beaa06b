/*
 * Static helpers that show modal WPF message boxes with only an OK button: a warning titled Alert,
 * a message whose icon is chosen by a text name, and an error box tied to a given window.
 */
namespace GarreDor.Common
{
    using System;
    using System.Windows;

    public static class AppMessages
    {
        public static void DisplayAlertMessage(string message)
        {
            MessageBox.Show(message, "Alert", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// kind names the icon: "Warning", "Error", "Information" or "Question".
        /// </summary>
        public static void DisplayMessage(string caption, string kind, string message)
        {
            MessageBoxImage image;
            // Parsing ignores case, so "error" works as well as "Error". Text that names no
            // MessageBoxImage member, null included, falls back to Information.
            if (!Enum.TryParse(kind, true, out image))
            {
                image = MessageBoxImage.Information;
            }
            MessageBox.Show(message, caption, MessageBoxButton.OK, image);
        }

        public static void DisplayErrorMessage(Window owner, string message)
        {
            MessageBox.Show(owner, message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
