/*
 * Code-behind for the calibrators view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class CalibratorsView : UserControl
    {
        public CalibratorsView()
        {
            InitializeComponent();
        }
    }
}
