using System.Windows;
using System.Windows.Controls;
using PelneRia.ViewModels;
namespace PelneRia.Views
{ 
    public partial class DisclaimerView : Window
    {
        /// <summary>
        /// The licence text, the checkLicenceAgreement checkbox that enables OK, OK and Cancel.
        /// </summary>
        public DisclaimerView()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e) => ((DisclaimerViewModel)DataContext).TryClose(true);

        private void Cancel_Click(object sender, RoutedEventArgs e) => ((DisclaimerViewModel)DataContext).TryClose(false);
    }
}
