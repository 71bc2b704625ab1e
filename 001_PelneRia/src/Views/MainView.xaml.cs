/*
 * Code-behind of the main window that hands each menu click to the MainViewModel set as
 * DataContext. The language items carry their code page in Tag, and closing is cancelled when
 * AskSave reports that the user chose Cancel.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PelneRia.ViewModels;

namespace PelneRia.Views
{
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }

        MainViewModel ViewModel => (MainViewModel)DataContext;

        private void New_Click(object sender, RoutedEventArgs e) => ViewModel.NewProject();

        private void Open_Click(object sender, RoutedEventArgs e) => ViewModel.OpenProject();

        private void Save_Click(object sender, RoutedEventArgs e) => ViewModel.SaveProject();

        private void Generate_Click(object sender, RoutedEventArgs e) => ViewModel.GenerateData();

        private void Language_Click(object sender, RoutedEventArgs e) => ViewModel.SelectLanguage((string)((MenuItem)sender).Tag);

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !ViewModel.AskSave();
        }
    }
}
