/*
 * Code-behind for a user control whose layout is a single empty Grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelriNix
{
    /// <summary>
    /// Interaction logic for ToolBox.xaml
    /// </summary>
    public partial class ToolBox : UserControl
    {
        public ToolBox()
        {
            InitializeComponent();
        }
    }
}
