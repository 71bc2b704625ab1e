namespace PelneRia.Views
{

    using System.Windows.Controls;
    using System.Windows.Automation.Peers;

    public partial class SentenceEditView : UserControl
    {
        public SentenceEditView()
        {
            this.InitializeComponent();
        }



        /// <summary>
        /// Fires for each generated row, so every new row scrolls the grid to its end.
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            
            DataGridAutomationPeer peer = new DataGridAutomationPeer(DataGrid0);
            var pattern = peer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            ScrollViewer sv = pattern.Owner as ScrollViewer;
            // Offsets here count rows, not pixels, so Count - 1 is the last row.
            sv.ScrollToVerticalOffset(DataGrid0.Items.Count - 1);


        }

        private void DataGrid0_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }
    }
}
