/*
 * Code-behind for the information view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class InformationView : UserControl
    {
        public InformationView()
        {
            InitializeComponent();
        }
    }
}
