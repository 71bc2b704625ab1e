/*
 * Bindable state for a main window. RecentFile names one history entry, BusyControl carries a busy
 * indicator with an optional progress value and texts, and WindowInfo holds the edit mode, title,
 * status bar texts, history list, selected entry and two flags. Each property stores its value and
 * raises PropertyChanged through Caliburn.Micro's PropertyChangedBase.
 */
using System.Windows;
using Caliburn.Micro;
using PelneRia.Services;
using System.Collections.ObjectModel;

namespace PelneRia.ViewModels
{
    public class RecentFile : PropertyChangedBase
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }
    }

    /// <summary>
    /// The five properties are independent: nothing here limits ProgressValue to a range or ties
    /// IsShowProgress or the texts to IsBusy, so callers must set each one.
    /// </summary>
    public class BusyControl : PropertyChangedBase
    {
        private bool _IsBusy;
        private bool _IsShowProgress;
        private int _ProgressValue;
        private string _BusyTitle;
        private string _BusyText;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }
        public bool IsShowProgress
        {
            get { return _IsShowProgress; }
            set
            {
                _IsShowProgress = value;
                NotifyOfPropertyChange(() => IsShowProgress);
            }
        }
        public int ProgressValue
        {
            get { return _ProgressValue; }
            set
            {
                _ProgressValue = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }
        public string BusyTitle
        {
            get { return _BusyTitle; }
            set
            {
                _BusyTitle = value;
                NotifyOfPropertyChange(() => BusyTitle);
            }
        }
        public string BusyText
        {
            get { return _BusyText; }
            set
            {
                _BusyText = value;
                NotifyOfPropertyChange(() => BusyText);
            }
        }
    }

    public class WindowInfo : PropertyChangedBase
    {
        private PelneRia.Services.EmunEdit _editEnum;
        private string _Title;
        private string _LeftStatusBarText;
        private string _RightStatusBarText;
        /// <summary>
        /// Null until it is assigned. Replacing the whole collection raises HistoryFile's change
        /// notification, while adding or removing items raises only the collection's own
        /// CollectionChanged.
        /// </summary>
        private ObservableCollection<RecentFile> _HistoryFile;
        /// <summary>
        /// Holds a RecentFile object; RecentFile does not override Equals, so two entries with the
        /// same Name are still different objects.
        /// </summary>
        private RecentFile _SelectFileName;
        private bool _FlashType;

        private bool _HT32IDECheck;

        public PelneRia.Services.EmunEdit EditEnum
        {
            get { return _editEnum; }
            set
            {
                _editEnum = value;
                NotifyOfPropertyChange(() => EditEnum);
            }
        }
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }
        public string LeftStatusBarText
        {
            get { return _LeftStatusBarText; }
            set
            {
                _LeftStatusBarText = value;
                NotifyOfPropertyChange(() => LeftStatusBarText);
            }
        }
        public string RightStatusBarText
        {
            get { return _RightStatusBarText; }
            set
            {
                _RightStatusBarText = value;
                NotifyOfPropertyChange(() => RightStatusBarText);
            }
        }
        public ObservableCollection<RecentFile> HistoryFile
        {
            get { return _HistoryFile; }
            set
            {
                _HistoryFile = value;
                NotifyOfPropertyChange(() => HistoryFile);
            }
        }
        public RecentFile SelectFileName
        {
            get { return _SelectFileName; }
            set
            {
                _SelectFileName = value;
                NotifyOfPropertyChange(() => SelectFileName);
            }
        }
        public bool FlashType
        {
            get { return _FlashType; }
            set
            {
                _FlashType = value;
                NotifyOfPropertyChange(() => FlashType);
            }
        }
        /// <summary>
        /// Only this setter compares first, so assigning the current value raises no notification,
        /// while every other setter here notifies on each assignment.
        /// </summary>
        public bool HT32IDECheck
        {
            get { return _HT32IDECheck; }
            set 
            {
                if (_HT32IDECheck != value)
                {
                    _HT32IDECheck = value;
                    NotifyOfPropertyChange(() => HT32IDECheck);
                }
            }
        }
    }
}
