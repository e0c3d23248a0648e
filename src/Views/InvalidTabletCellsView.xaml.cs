/*
 * Code-behind for the invalid tablet cells view; only loads markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class InvalidTabletCellsView : UserControl
    {
        public InvalidTabletCellsView()
        {
            InitializeComponent();
        }
    }
}
