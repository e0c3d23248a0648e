/*
 * Code-behind for ResultsView; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class ResultsView : UserControl
    {
        public ResultsView()
        {
            InitializeComponent();
        }
    }
}
