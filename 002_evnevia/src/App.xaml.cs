using System.Windows;
using evnevia.ViewModels;

namespace evnevia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            MainWindow mw = new MainWindow() { DataContext = new MainWindowViewModel() };
            mw.Show();
        }

    }
}
