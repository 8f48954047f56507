/*
 * Shows the main view, with a new MainViewModel from its parameterless constructor as data
 * context.
 */
using System.Windows;
using IceUpdaterWin.ViewModel;

namespace IceUpdaterWin
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainViewModel();
        }
    }
}
