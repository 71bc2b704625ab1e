using System.Windows;
using System.Windows.Controls;

namespace PelneRia.Views
{
    /// <summary>
    /// VoiceEditView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceEditView 
    {
        /// <summary>
        /// Only loads the XAML, which holds one DataGrid named DataGrid.
        /// </summary>
        public VoiceEditView()
        {
            InitializeComponent();
        }






    }
}
