using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace PelneRia.ViewModels
{
    /// <summary>
    /// The main window: the voice and sentence editors, the busy indicator, the title and the
    /// status bar.
    /// </summary>
    [Export(typeof(MainViewModel))]
    public class MainViewModel : Screen
    {
        readonly IWindowManager _windowManager;
        readonly IEventAggregator _event;

        [ImportingConstructor]
        public MainViewModel(IWindowManager windowManager)
        {
            _windowManager = windowManager;
            _event = IoC.Get<IEventAggregator>();
            MyWindowInfo = new WindowInfo() { Title = "PelneRia" };
            MyBusyControl = new BusyControl();
            // The voice editor subscribes first, so its Save and Open handlers run before the
            // sentence editor's.
            VoiceEdit = IoC.Get<VoiceEditViewModel>();
            SentenceEdit = IoC.Get<SentenceEditViewModel>();
        }

        public WindowInfo MyWindowInfo { get; }

        public BusyControl MyBusyControl { get; }

        public VoiceEditViewModel VoiceEdit { get; }

        public SentenceEditViewModel SentenceEdit { get; }

        /// <summary>
        /// Shows or hides the busy indicator over the window's content.
        /// </summary>
        public void BusyControl(bool bBusy, string sTitle, string sText)
        {
            MyBusyControl.BusyTitle = sTitle;
            MyBusyControl.BusyText = sText;
            MyBusyControl.IsBusy = bBusy;
        }
    }
}
