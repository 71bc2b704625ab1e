using System.Windows;
using System.Windows.Controls;
using PelneRia.ViewModels;

namespace PelneRia.Views
{
    /// <summary>
    /// VoiceEditView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceEditView 
    {
        /// <summary>
        /// The voice list: a row a voice, then the "+" row that imports voices.
        /// </summary>
        public VoiceEditView()
        {
            InitializeComponent();
        }

        VoiceEditViewModel ViewModel => (VoiceEditViewModel)DataContext;

        private void Addbtn_Click(object sender, RoutedEventArgs e) => ViewModel.AddbtnClick(sender, e);

        private void Stop_Click(object sender, RoutedEventArgs e) => ViewModel.StopPlay();
    }
}
