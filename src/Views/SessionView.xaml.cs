/*
 * Code-behind for the session view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Igra.Views
{
    public partial class SessionView : UserControl
    {
        public SessionView()
        {
            InitializeComponent();
        }
    }
}
