/*
 * Code-behind for a sentence-editing control that passes grid loading, button clicks and focus
 * loss on to the SentenceEditViewModel held in DataContext. Each time a grid row loads, it also
 * scrolls the grid toward its last item.
 */
namespace PelneRia.Views
{

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Automation.Peers;
    using PelneRia.ViewModels;

    public partial class SentenceEditView : UserControl
    {
        public SentenceEditView()
        {
            this.InitializeComponent();
        }



        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            
            // Reaches the grid's ScrollViewer through its automation scroll pattern, then sets the
            // vertical offset to the item count minus one, so with 10 items the offset becomes 9.
            DataGridAutomationPeer peer = new DataGridAutomationPeer(SentenceGrid);
            var pattern = peer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            ScrollViewer sv = pattern.Owner as ScrollViewer;
            sv.ScrollToVerticalOffset(SentenceGrid.Items.Count - 1);


        }

        private void SentenceGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.DataGridLoad(sender, e);
        }

        /// <summary>
        /// Casts DataContext on every access, so each handler below needs a SentenceEditViewModel
        /// set as DataContext before it fires.
        /// </summary>
        SentenceEditViewModel ViewModel => (SentenceEditViewModel)DataContext;

        private void Function_Click(object sender, RoutedEventArgs e) => ViewModel.FunctionClick(sender, e);

        private void FunctionInsert_Click(object sender, RoutedEventArgs e) => ViewModel.FunctionInsertClick();

        private void Stop_Click(object sender, RoutedEventArgs e) => ViewModel.StopPlay();

        private void Addbtn_Click(object sender, RoutedEventArgs e) => ViewModel.AddbtnClick(sender, e);

        private void SentenceAddbtn_Click(object sender, RoutedEventArgs e) => ViewModel.SentenceAddbtnClick(sender, e);

        private void SentenceName_LostFocus(object sender, RoutedEventArgs e) => ViewModel.LostEditFocus(sender, e);
    }
}
