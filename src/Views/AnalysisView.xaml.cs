/*
 * Code-behind for the analysis view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class AnalysisView : UserControl
    {
        public AnalysisView()
        {
            InitializeComponent();
        }
    }
}
