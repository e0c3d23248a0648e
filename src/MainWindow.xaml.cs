/*
 * Main window that binds its injected view model before loading markup.
 */
using Igra.ViewModels;
using System.Windows;

namespace Igra
{
    public partial class MainWindow : Window
    {
        public MainWindow(MainViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
