namespace PelneRia.Views
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for SelectKeilView.xaml
    /// </summary>
    public partial class SelectKeilView : Window
    {
        public SelectKeilView()
        {
            // Caliburn.Micro conventions match the x:Name values OK and listBox1 to view-model
            // members.
            this.InitializeComponent();
        }

        
    }
}
