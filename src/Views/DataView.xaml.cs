/*
 * Code-behind for the data view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class DataView : UserControl
    {
        public DataView()
        {
            InitializeComponent();
        }
    }
}
