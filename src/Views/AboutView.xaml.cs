/*
 * Code-behind for the about view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
