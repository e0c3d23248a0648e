/*
 * Code-behind for the welcome view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
