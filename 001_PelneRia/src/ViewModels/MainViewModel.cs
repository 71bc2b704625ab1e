/*
 * Drives the main window: it holds the shared window info and busy indicator, takes the voice and
 * sentence editors from IoC, and runs the menu's project commands. The project itself lives in
 * GlobalData's static fields: the .hvw path, the project folder, the MCU information and the saved
 * flag. New and Open set these fields before the editors are told to load, through Init calls or
 * an "Open" message on the event aggregator. AskSave guards New, Open and the closing of the
 * window.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using Microsoft.Win32;
using PelneRia.Models;
using PelneRia.Services;

namespace PelneRia.ViewModels
{
    /// <summary>
    /// The main window: the voice and sentence editors, the busy indicator, the title and the
    /// status bar, and the menu's project commands and language.
    /// </summary>
    [Export(typeof(MainViewModel))]
    public class MainViewModel : Screen, IHandle<EnableWinodwMessage>
    {
        readonly IWindowManager _windowManager;
        readonly IEventAggregator _event;

        [ImportingConstructor]
        public MainViewModel(IWindowManager windowManager)
        {
            _windowManager = windowManager;
            // The aggregator comes from IoC, not from the constructor's arguments; subscribing
            // here is what lets Handle receive EnableWinodwMessage.
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
            MyWindowInfo = new WindowInfo() { Title = "PelneRia", EditEnum = EmunEdit.NOT };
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

        private bool _bEnableMenu = true;
        public bool bEnableMenu
        {
            get { return _bEnableMenu; }
            set
            {
                _bEnableMenu = value;
                NotifyOfPropertyChange(() => bEnableMenu);
            }
        }

        /// <summary>
        /// Shows or hides the busy indicator over the window's content.
        /// </summary>
        public void BusyControl(bool bBusy, string sTitle, string sText)
        {
            MyBusyControl.BusyTitle = sTitle;
            MyBusyControl.BusyText = sText;
            MyBusyControl.IsBusy = bBusy;
        }

        /// <summary>
        /// The menu is disabled while voices encode.
        /// </summary>
        public void Handle(EnableWinodwMessage message)
        {
            bEnableMenu = message.bEnable;
        }

        public void NewProject()
        {
            if (!AskSave())
            {
                return;
            }
            NewProjectViewModel newProject = new NewProjectViewModel();
            // ShowDialog gives null or false on cancel, and only true goes on. A confirmed dialog
            // has already set GlobalData._ProjectPath and the MCU information.
            if (_windowManager.ShowDialog(newProject) != true)
            {
                return;
            }
            Directory.CreateDirectory(GlobalData._ProjectPath + "\\Encode");
            GlobalData._HvwPath = GlobalData._ProjectPath + "\\Project.hvw";
            // The template is copied over any older Project.hvw before the MCU information is
            // written into it. That way the written keys win and the template's other sections
            // stay.
            File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Sources\\Setting.ini", GlobalData._HvwPath, true);
            GlobalData._MCUInfo.AlreadyUseRomSize = 0;
            GlobalData._MCUInfo.Write(GlobalData._HvwPath);
            VoiceEdit.Init();
            SentenceEdit.Init();
            // Records the new folder as [DATA] Path in ProjectPath.ini beside the program.
            new IniFiles(AppDomain.CurrentDomain.BaseDirectory + "Sources\\ProjectPath.ini").IniWritevalue("DATA", "Path", GlobalData._ProjectPath);
            // True means nothing is unsaved, as AskSave reads it.
            GlobalData._bSaveProject = true;
            UpdateWindowInfo();
        }

        public void OpenProject()
        {
            if (!AskSave())
            {
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog() { Filter = "Project.hvw|*.hvw" };
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            GlobalData._HvwPath = dlg.FileName;
            GlobalData._ProjectPath = Path.GetDirectoryName(dlg.FileName);
            // CreateDirectory does nothing when the folder exists; it makes sure the temporary
            // voice folder that SaveProject copies from is there.
            Directory.CreateDirectory(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice");
            // The MCU information is read before the "Open" message goes out, so the editors load
            // against this project's settings.
            GlobalData._MCUInfo.Read(GlobalData._HvwPath);
            _event.Publish(new UpdateDataMessage() { Str = "Open" }, action => Execute.OnUIThread(action));
            GlobalData._bSaveProject = true;
            UpdateWindowInfo();
        }

        public void SaveProject()
        {
            if (string.IsNullOrEmpty(GlobalData._HvwPath))
            {
                return;
            }
            // The editors handle "Save" first, through Execute.OnUIThread, before the voice files
            // are copied and the MCU information is written.
            _event.Publish(new UpdateDataMessage() { Str = "Save" }, action => Execute.OnUIThread(action));
            // The voices' files are kept in Sound\Voice, where Open copies them back from.
            foreach (VoiceEditModel voice in VoiceEdit.MyVoiceEdit)
            {
                // The row labelled "+" is the add-button row; it ends the list of voices, and
                // nothing after it is copied.
                if (voice.AddbtnLabel.Equals("+"))
                {
                    break;
                }
                // For "hello.wav" the base name is "hello". Then hello.wav, hello.bin and
                // hello.mp3 are each copied when present, replacing an older saved copy.
                string baseName = voice.FielName.Substring(0, voice.FielName.LastIndexOf('.'));
                foreach (string extension in new[] { ".wav", ".bin", ".mp3" })
                {
                    string source = GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + baseName + extension;
                    if (File.Exists(source))
                    {
                        File.Copy(source, GlobalData._ProjectPath + "\\Sound\\Voice\\" + baseName + extension, true);
                    }
                }
            }
            GlobalData._MCUInfo.Write(GlobalData._HvwPath);
            GlobalData._bSaveProject = true;
        }

        public void GenerateData()
        {
            if (string.IsNullOrEmpty(GlobalData._HvwPath))
            {
                return;
            }
            // Saving first means generation works on what is on disk. The message box shows the
            // GenerateSuccess or GenerateFail string of the current language.
            SaveProject();
            bool bResult = VoiceEdit.GeneratrData();
            MessageBox.Show((string)Application.Current.Resources[bResult ? "GenerateSuccess" : "GenerateFail"], "PelneRia");
        }

        /// <summary>
        /// Replaces the string dictionary by the one of the code page (1252, 936 or 950).
        /// </summary>
        public void SelectLanguage(string codePage)
        {
            Collection<ResourceDictionary> dictionaries = Application.Current.Resources.MergedDictionaries;
            // The language dictionary must be the last merged one, since it is replaced by index;
            // codePage "936" loads src/Languages/936.xaml.
            dictionaries[dictionaries.Count - 1] = new ResourceDictionary() { Source = new Uri("/PelneRia;component/src/Languages/" + codePage + ".xaml", UriKind.Relative) };
            _event.Publish(new MyActionMessage() { sAction = "SelcetLanguage" }, action => Execute.OnUIThread(action));
        }

        /// <summary>
        /// With unsaved changes, asks whether to save them. False when the user cancels.
        /// </summary>
        public bool AskSave()
        {
            // With no open project, or nothing unsaved, there is no prompt and the caller goes on.
            if (string.IsNullOrEmpty(GlobalData._HvwPath) || GlobalData._bSaveProject)
            {
                return true;
            }
            MessageBoxResult result = MessageBox.Show((string)Application.Current.Resources["SaveTip"], "PelneRia", MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                SaveProject();
            }
            // Yes saves and goes on, No goes on without saving, and Cancel stops the caller;
            // closing the box counts as Cancel.
            return result != MessageBoxResult.Cancel;
        }

        void UpdateWindowInfo()
        {
            // Called after New and Open: the title shows the .hvw path, the status bar the folder
            // and the MCU name with its format, and voice editing is selected.
            MyWindowInfo.Title = "PelneRia - " + GlobalData._HvwPath;
            MyWindowInfo.LeftStatusBarText = GlobalData._ProjectPath;
            MyWindowInfo.RightStatusBarText = GlobalData._MCUInfo.MCUName + "  " + GlobalData._MCUInfo.Format;
            MyWindowInfo.EditEnum = EmunEdit.Voice;
        }
    }
}
