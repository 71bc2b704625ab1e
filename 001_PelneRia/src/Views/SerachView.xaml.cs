/*
 * A window with no code beyond loading its XAML.
 */
using System.Windows;

namespace PelneRia.Views
{
    public partial class SerachView : Window
    {
        public SerachView()
        {
            InitializeComponent();
        }
    }
}
