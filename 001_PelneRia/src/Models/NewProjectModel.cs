/*
 * Holds the state of a new-project form for WPF binding: a project name and path, four option
 * lists each paired with a selected index, and four check flags. Each property raises a change
 * notification through Caliburn.Micro, but the check flags do so only when the value actually
 * changes. Validation runs through the IDataErrorInfo indexer, and only once IsWindowLoaded is
 * true. The indexer writes its outcome to Error and IsError and returns null. A change of
 * ProjectPath re-assigns ProjectName, so the name checks run again against the new path, including
 * whether the combined folder already exists.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.IO;
using Caliburn.Micro;
using PelneRia.ViewModels;

namespace PelneRia.Models
{
    /// <summary>
    /// Error is a settable, notifying property rather than a summary computed on each read, so the
    /// message shown is whatever the last indexer pass left there.
    /// </summary>
    public class NewProjectModel : PropertyChangedBase, IDataErrorInfo
    {
        string _ProjectName;
        string _ProjectPath;

        /// <summary>
        /// Each option list pairs with the int index that follows it; the setters store any index
        /// without checking it against the list's count.
        /// </summary>
        ObservableCollection<string> _MCUOption;
        int _MCUSelectIndex;

        ObservableCollection<string> _FormatOption;
        int _ForamtSelectIndex;

        ObservableCollection<string> _SoundOutputOption;
        int _SoundOutputSelectIndex;

        ObservableCollection<string> _FlashOption;
        int _FlashSelectIndex;

        bool _MCUFlashCheck;
        bool _SPIFlashCheck;
        bool _HT32IDECheck;
        bool _MDKCheck;


        public string ProjectName
        {
            get { return _ProjectName; }
            set
            {
                _ProjectName = value;
                NotifyOfPropertyChange(() => ProjectName);
            }
        }

        public string ProjectPath
        {
            get { return _ProjectPath; }
            set
            {
                _ProjectPath = value;
                NotifyOfPropertyChange(() => ProjectPath);
            }
        }

        public ObservableCollection<string> MCUOption
        {
            get { return _MCUOption; }
            set
            {
                _MCUOption = value;
                NotifyOfPropertyChange(() => MCUOption);
            }
        }

        public int MCUSelectIndex 
        {
            get { return _MCUSelectIndex; }
            set
            {
                _MCUSelectIndex = value;
                NotifyOfPropertyChange(() => MCUSelectIndex);
            }
        }

        public ObservableCollection<string> FormatOption
        {
            get { return _FormatOption; }
            set
            {
                _FormatOption = value;
                NotifyOfPropertyChange(() => FormatOption); 
            }
        }

        public int ForamtSelectIndex 
        {
            get { return _ForamtSelectIndex; }
            set
            {
                _ForamtSelectIndex = value;
                NotifyOfPropertyChange(() => ForamtSelectIndex);   
            }
        }

        public ObservableCollection<string> SoundOutputOption
        {
            get { return _SoundOutputOption; }
            set
            {
                _SoundOutputOption = value;
                NotifyOfPropertyChange(() => SoundOutputOption);
            }
        }
        public int SoundOutputSelectIndex
        {
            get { return _SoundOutputSelectIndex; }
            set
            {
                _SoundOutputSelectIndex = value;
                NotifyOfPropertyChange(() => SoundOutputSelectIndex);
            }
        }

        public ObservableCollection<string> FlashOption 
        {
            get { return _FlashOption; }
            set
            {
                _FlashOption = value;
                NotifyOfPropertyChange(() => FlashOption);
            }
        }

        public int FlashSelectIndex 
        {
            get { return _FlashSelectIndex; }
            set
            {
                _FlashSelectIndex = value;
                NotifyOfPropertyChange(() => FlashSelectIndex);   
            }
        }


        public bool MCUFlashCheck
        {
            get { return _MCUFlashCheck; }
            set
            {
                // The string and index setters notify on every assignment, but the check flags
                // skip the notification when the new value equals the stored one.
                if (_MCUFlashCheck != value)
                {
                    _MCUFlashCheck = value;
                    NotifyOfPropertyChange(() => MCUFlashCheck);
                }
            }
        }



        public bool SPIFlashCheck
        {
            get { return _SPIFlashCheck; }
            set
            {
                if (_SPIFlashCheck != value)
                {
                    _SPIFlashCheck = value;
                    NotifyOfPropertyChange(() => SPIFlashCheck);
                }
            }
        }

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

        public bool MDKCheck
        {
            get { return _MDKCheck; }
            set
            {
                if (_MDKCheck != value)
                {
                    _MDKCheck = value;
                    NotifyOfPropertyChange(() => MDKCheck);
                }
            }
        }


        /// <summary>
        /// IsError is a plain field with no change notification. It starts false and reflects only
        /// the most recent validation pass.
        /// </summary>
        public bool IsError;
        string _Error;

        public string Error
        {
            get { return _Error; }
            set
            {
                _Error = value;
                NotifyOfPropertyChange(() => Error);
            }
        }

        public string this[string propertyName]
        {
            get 
            {
                // While IsWindowLoaded is false no check runs, so Error and IsError keep whatever
                // they last held.
                if (IsWindowLoaded)
                {

                    switch (propertyName)
                    {
                        case "ProjectName":
                            string fullPath;

                            // Error is cleared first, while IsError is set false only after all
                            // three checks pass. Each failing check sets both and breaks out of
                            // the switch, so at most one message remains.
                            Error = "";

                            if (string.IsNullOrEmpty(ProjectName))
                            {
                                IsError = true;
                                Error = "该字段不能为空!";
                                break;
                            }

                            //非法字符
                            if (ProjectName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                            {
                                IsError = true;
                                Error = "路徑含有非法字符";
                                break;
                            }

                            //Project Exist
                            fullPath = Path.Combine(ProjectPath, ProjectName);

                            // The folder that ColseView will create: C:\Work or C:\Work\ plus Demo
                            // gives C:\Work\Demo.
                            if (Directory.Exists(fullPath))
                            {
                                IsError = true;
                                // This message comes from the application's resource dictionary
                                // under the key ProjectExist, unlike the two literal messages
                                // above.
                                Error = (string)Application.Current.Resources["ProjectExist"];
                                break;
                            }

                            IsError = false;
                            break;

                        case "ProjectPath":
                            // An empty ProjectPath sets the error. A non-empty one is not checked
                            // itself, and any earlier message is left for the ProjectName pass to
                            // clear.
                            if (string.IsNullOrEmpty(ProjectPath))
                            {
                                IsError = true;
                                Error = "路径错误!";
                            }
                            else
                            {
                                //鬼畜手段,触发更新错误检测
                                var path = ProjectName;
                                // Both assignments raise a notification because the string setter
                                // has no equality guard. Traced with ProjectName "Demo": setting
                                // "" can briefly produce the empty-field error, then setting
                                // "Demo" reruns the name checks, which clear Error and test the
                                // folder under the new path.
                                ProjectName = "";
                                ProjectName = path;
                            }

                            break;
                    }

                }

                // The indexer never reports a per-property message itself; callers read Error and
                // IsError instead.
                return null; 

            }
           
        }

        /// <summary>
        /// This defaults to false, so validation stays off until something sets it to true.
        /// </summary>
        public bool IsWindowLoaded { set; get; }


    }
}
