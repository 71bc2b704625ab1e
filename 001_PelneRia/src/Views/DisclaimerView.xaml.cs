using System.Windows;
using System.Windows.Controls;
namespace PelneRia.Views
{ 
    public partial class DisclaimerView : Window
    {
        /// <summary>
        /// Only loads the XAML, a window holding the checkLicenceAgreement checkbox.
        /// </summary>
        public DisclaimerView()
        {
            InitializeComponent();
        }
    }
}
