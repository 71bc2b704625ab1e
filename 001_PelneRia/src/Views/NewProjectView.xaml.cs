/*
 * Code-behind of the new-project dialog. On load it initialises the view-model and mirrors the
 * view-model's DialogResult onto the window, which ends the modal dialog. Browse calls SelectPath;
 * OK and Cancel call ColseView with 1 or 0.
 */
using System.ComponentModel;
using System.Windows;
using PelneRia.ViewModels;

namespace PelneRia.Views
{
    public partial class NewProjectView : Window
    {
        public NewProjectView()
        {
            InitializeComponent();
        }

        NewProjectViewModel ViewModel => (NewProjectViewModel)DataContext;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.WindowLoad();
            // The window closes with the view-model's DialogResult once it is set.
            ViewModel.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == "DialogResult")
                {
                    DialogResult = ViewModel.DialogResult;
                }
            };
        }

        private void Browse_Click(object sender, RoutedEventArgs e) => ViewModel.SelectPath();

        private void OK_Click(object sender, RoutedEventArgs e) => ViewModel.ColseView(1);

        private void Cancel_Click(object sender, RoutedEventArgs e) => ViewModel.ColseView(0);
    }
}
