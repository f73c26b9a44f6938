/*
 * Backs a modal emboss dialog that asks for a copy count. The Emboss button closes it with a true
 * result, and NumberOfCopies reads the text box when asked. The text handler keeps the field to
 * 0–99 or empty, so the getter returns 0 for empty or unparseable text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelriNix
{
    /// <summary>
    /// Interaction logic for PrintDialog.xaml
    /// </summary>
    public partial class PrintDialog : Window
    {
        public int NumberOfCopies
        {
            get
            {
                int result = 0;

                if (!Int32.TryParse(NumberOfCopiesField.Text, out result))
                {
                    return 0;
                }
                return result;
            }
        }

        public PrintDialog()
        {
            this.InitializeComponent();
        }

        protected void EmbossButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        /// <summary>
        /// Parseable values outside 0–99 are reset to 1. A single unparseable character such as "-"
        /// is kept, while longer unparseable text is cleared.
        /// </summary>
        protected void NumberOfCopiesField_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            if (Int32.TryParse(NumberOfCopiesField.Text, out value))
            {
                if (value < 0 || value > 99)
                {
                    NumberOfCopiesField.Text = "1";
                }
            }
            else if (NumberOfCopiesField.Text.Length > 1)
            {
                NumberOfCopiesField.Text = "";
            }
        }
    }
}
