using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using Caliburn.Micro;
using PelneRia.ViewModels;

namespace PelneRia
{
    /// <summary>
    /// The start: shared data, the MEF container behind IoC, the disclaimer, then the main window.
    /// </summary>
    public partial class App : Application
    {
        private CompositionContainer container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // VoiceEditViewModel's constructor clears these lists and reads _MCUInfo.
            GlobalData._VoiceCol = new ObservableCollection<string>();
            GlobalData._VoiceLengthCol = new ObservableCollection<string>();
            GlobalData._MCUInfo = new SelectMCUInfo();

            container = new CompositionContainer(new AssemblyCatalog(typeof(App).Assembly));
            CompositionBatch batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            container.Compose(batch);
            IoC.GetInstance = (type, key) => container.GetExportedValue<object>(key ?? AttributedModelServices.GetContractName(type));

            // While the disclaimer is the only window, closing it must not end the program.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            IWindowManager windowManager = IoC.Get<IWindowManager>();
            if (windowManager.ShowDialog(new DisclaimerViewModel()) != true)
            {
                Shutdown();
                return;
            }

            MainViewModel main = IoC.Get<MainViewModel>();
            windowManager.ShowWindow(main);
            MainWindow = (Window)main.GetView();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
        }
    }
}
