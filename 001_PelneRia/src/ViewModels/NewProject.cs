/*
 * Holds the settings chosen for a new project and creates the project on confirm. SelectMCUInfo
 * carries the MCU, format, flash and output choices through GlobalData and writes them to, and
 * reads them from, the project's hvw file. NewProjectViewModel fills a NewProjectModel from
 * Env.ini and ProjectPath.ini when the window loads, then attaches MCUDataPropertyChanged so that
 * changing the MCU or the flash kind reloads the flash list. ColseView(1) checks the IDE if asked,
 * copies the selections into the existing GlobalData._MCUInfo, creates the project folders and
 * sets DialogResult.
 */
using Caliburn.Micro;
using PelneRia;
using PelneRia.Models;
using PelneRia.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace PelneRia.ViewModels
{
    /// <summary>
    /// 定义选择的MCU/格式/输出 数据结构，用于GlobalData传值
    /// </summary>
    public class SelectMCUInfo
    {
        public string MCUName { get; set; }
        public string ProjectType { get; set; }

        private string _Format;
        public string Format
        {
            get { return _Format; }
            set
            {
                _Format = value;
                // Setting a non-empty format also reloads CompressFormatList from Env.ini; a null
                // or empty format leaves the old list in place.
                if (!string.IsNullOrEmpty(_Format))
                {
                    IniFiles MCUInfoFile = new IniFiles(System.Windows.Forms.Application.StartupPath + "\\Sources\\Env.ini");
                    string str = MCUInfoFile.IniReadvalue("CompressForamt", _Format).Replace(" ", "");
                    // Spaces were stripped and empty items are dropped, so a value like "A, B,,C"
                    // gives the list A, B, C.
                    string[] formatList_temp = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    CompressFormatList = new List<string>(formatList_temp);
                }
            }
        }
        public List<string> CompressFormatList { get; set; }
        public string SoundOutput { get; set; }
        public bool FlashType { get; set; }
        public int FlashRom { get; set; }
        /// <summary>
        /// Not written by Write, so it does not survive a save and load.
        /// </summary>
        public double AlreadyUseRomSize { get; set; }
        public bool SBCEncode { get; set; }
        public string Version { get; set; } 

        const string HvwSection = "MCUInfo";

        /// <summary>
        /// Writes the MCU information into a project file (Project.hvw).
        /// </summary>
        public void Write(string hvwPath)
        {
            // Only eight keys go to the MCUInfo section; CompressFormatList is rebuilt from Format
            // on Read instead of being stored.
            IniFiles hvw = new IniFiles(hvwPath);
            hvw.IniWritevalue(HvwSection, "MCUName", MCUName);
            hvw.IniWritevalue(HvwSection, "ProjectType", ProjectType);
            hvw.IniWritevalue(HvwSection, "Format", Format);
            hvw.IniWritevalue(HvwSection, "SoundOutput", SoundOutput);
            // bool.ToString writes "True" or "False", which Read compares against below.
            hvw.IniWritevalue(HvwSection, "FlashType", FlashType.ToString());
            hvw.IniWritevalue(HvwSection, "FlashRom", FlashRom.ToString());
            hvw.IniWritevalue(HvwSection, "SBCEncode", SBCEncode.ToString());
            hvw.IniWritevalue(HvwSection, "Version", Version);
        }

        /// <summary>
        /// Reads the MCU information back from a project file; the flash usage starts from 0.
        /// </summary>
        public void Read(string hvwPath)
        {
            IniFiles hvw = new IniFiles(hvwPath);
            MCUName = hvw.IniReadvalue(HvwSection, "MCUName");
            ProjectType = hvw.IniReadvalue(HvwSection, "ProjectType");
            // Goes through the Format setter, so CompressFormatList is rebuilt from Env.ini here.
            Format = hvw.IniReadvalue(HvwSection, "Format");
            SoundOutput = hvw.IniReadvalue(HvwSection, "SoundOutput");
            // Exact, case-sensitive match with "True"; any other text, including a missing key,
            // reads as false.
            FlashType = hvw.IniReadvalue(HvwSection, "FlashType") == true.ToString();
            FlashRom = GlobalFuntion.String2Int(hvw.IniReadvalue(HvwSection, "FlashRom"));
            SBCEncode = hvw.IniReadvalue(HvwSection, "SBCEncode") == true.ToString();
            Version = hvw.IniReadvalue(HvwSection, "Version");
            AlreadyUseRomSize = 0;
        }
    }
    /// <summary>
    /// 新建工程ViewModel
    /// </summary>
    [Export(typeof(NewProjectViewModel))]
    public class NewProjectViewModel : Caliburn.Micro.Screen
    {
        [ImportingConstructor]
        public NewProjectViewModel()
        {
        }
        /// <summary>
        /// WindowLoad
        /// </summary>
        public void WindowLoad()
        {
            InitMCUInfo();
        }

        /// <summary>
        /// 初始化内容
        /// </summary>
        public void InitMCUInfo()
        {
            // A fresh model on each load, so earlier choices and event subscriptions on the old
            // model are dropped.
            ProjectData = new NewProjectModel();
            ProjectData.IsWindowLoaded = true;
            ProjectData.ProjectName = "example";
            IniFiles pathini = new IniFiles(System.Windows.Forms.Application.StartupPath + "\\Sources\\ProjectPath.ini");
            string laspath = pathini.IniReadvalue("DATA", "Path");
            bool is_dir = Directory.Exists(laspath);

            if (is_dir == true)
            {
                // An existing saved path is cut after its last backslash, giving its parent
                // folder: "D:\Work\Proj" becomes "D:\Work\", while "D:\Work\" stays as it is.
                int lastPro = laspath.LastIndexOf("\\");
                laspath = laspath.Substring(0, lastPro + 1);
                int lastPro2 = laspath.LastIndexOf("\\");
                int index = laspath.Length - 1;
                if (lastPro2 == index)
                {
                    ProjectData.ProjectPath = laspath;
                }
                else
                {
                    ProjectData.ProjectPath = "C:\\";
                }
            }
            else
            {
                ProjectData.ProjectPath = "C:\\";
            }

            // Kept in a field because MCUDataPropertyChanged reads the flash options from it; it
            // is set here before the handler is attached.
            MCUInfoFile = new IniFiles(System.Windows.Forms.Application.StartupPath + "\\Sources\\Env.ini");

            //MCU型号
            ObservableCollection<string> MCUOption = new ObservableCollection<string>();
            // Env.ini lists the MCUs in sections "1" to IC_Number, each with an IC key; at least
            // one is needed, since index 0 is read below.
            int MCUNumber = Convert.ToInt32(MCUInfoFile.IniReadvalue("General", "IC_Number"));
            for (int i = 1; i < MCUNumber + 1; ++i)
            {
                string MCUTemp = MCUInfoFile.IniReadvalue(i.ToString(), "IC");
                MCUOption.Add(MCUTemp); //combox显示上去的值
            }
            ProjectData.MCUOption = MCUOption;
            string MCUSelectedValue = ProjectData.MCUOption[0];

            //支持的编码格式
            string str = MCUInfoFile.IniReadvalue("CompressForamt", "List").Replace(" ", "");
            // Unlike the Format setter, empty items are kept here, so a trailing comma adds an
            // empty option.
            string[] formatList_temp = str.Split(',');
            ObservableCollection<string> FormatOption = new ObservableCollection<string>(formatList_temp);
            ProjectData.FormatOption = FormatOption;
            ProjectData.ForamtSelectIndex = 0;

            ProjectData.MCUFlashCheck = true;
            ProjectData.HT32IDECheck = true;
            //语音输出方式
            ObservableCollection<string> SoundOutputOption = new ObservableCollection<string>();
            SoundOutputOption.Add("PWM_Double");
            SoundOutputOption.Add("PWM_Single");
            ProjectData.SoundOutputOption = SoundOutputOption;
            ProjectData.SoundOutputSelectIndex = 0;
            // The handler is attached before MCUSelectIndex is set, so a change notice from that
            // assignment reaches it and fills the flash list and project name.
            ProjectData.PropertyChanged += new PropertyChangedEventHandler(MCUDataPropertyChanged);

            ProjectData.MCUSelectIndex = 0;
        }


        /// <summary>
        /// ProjectData
        /// </summary>
        private NewProjectModel _ProjectData;
        public NewProjectModel ProjectData
        {
            get { return _ProjectData; }
            set
            {
                _ProjectData = value;
                NotifyOfPropertyChange(() => ProjectData);
            }
        }

        ///是否使用SBC编码
        private bool _IsCheckSBCEncode;
        public bool IsCheckSBCEncode
        {
            get { return _IsCheckSBCEncode; }
            set
            {
                _IsCheckSBCEncode = value;
                NotifyOfPropertyChange(() => IsCheckSBCEncode);
            }
        } 

        public void MCUDataPropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("MCUSelectIndex"))
            {
                // Detached while FlashOption, FlashSelectIndex and ProjectName are set, so those
                // changes do not re-enter this handler; it is attached again at the end.
                ProjectData.PropertyChanged -= MCUDataPropertyChanged;
                string MCUSelectedValue = ProjectData.MCUOption[ProjectData.MCUSelectIndex];
                // The Env.ini section is named after the MCU, and the key depends on whether MCU
                // or SPI flash is checked.
                string whichFlash = ProjectData.MCUFlashCheck ? "MCU_Flash_Option" : "SPI_Flash_Option";
                string[] flashOption = MCUInfoFile.IniReadvalue(MCUSelectedValue, whichFlash).Split(',');
                ObservableCollection<string> FlashList = new ObservableCollection<string>(flashOption);
                ProjectData.FlashOption = FlashList;
                ProjectData.FlashSelectIndex = 0;
                // For an MCU named "A1" the default project name becomes "exampleA1".
                ProjectData.ProjectName = "example" + MCUSelectedValue;
                ProjectData.PropertyChanged += new PropertyChangedEventHandler(MCUDataPropertyChanged);
            }

            // Only the option being turned on reacts; the notice for the option being turned off
            // is skipped because its value is false, so the list loads once.
            if (( e.PropertyName.Equals("MCUFlashCheck") && ProjectData.MCUFlashCheck) || ( e.PropertyName.Equals("SPIFlashCheck") && ProjectData.SPIFlashCheck))
            {
                ProjectData.PropertyChanged -= MCUDataPropertyChanged;
                // True when SPI flash is chosen, false for MCU flash.
                bCanSelectFlash = !e.PropertyName.Equals("MCUFlashCheck");
                string whichFlash = e.PropertyName.Equals("MCUFlashCheck") ? "MCU_Flash_Option" : "SPI_Flash_Option";
                string MCUSelectedValue = ProjectData.MCUOption[ProjectData.MCUSelectIndex];
                string[] flashOption = MCUInfoFile.IniReadvalue(MCUSelectedValue, whichFlash).Split(',');
                ObservableCollection<string> FlashList = new ObservableCollection<string>(flashOption);
                ProjectData.FlashOption = FlashList;
                ProjectData.FlashSelectIndex = 0;
                ProjectData.PropertyChanged += new PropertyChangedEventHandler(MCUDataPropertyChanged);
            }
            
        }



        public void SelectPath()
        {
            FolderBrowserDialog FBD = new FolderBrowserDialog();
            // The dialog opens at the current path; on cancel ProjectPath is unchanged.
            FBD.SelectedPath = ProjectData.ProjectPath;
            if (FBD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ProjectData.ProjectPath = FBD.SelectedPath;
            }
        }

        #region 变量
        private bool _bCanSelectFlash;
        public bool bCanSelectFlash
        {
            get { return _bCanSelectFlash; }
            set
            {
                _bCanSelectFlash = value;
                NotifyOfPropertyChange(() => bCanSelectFlash);
            }
        }

        private IniFiles MCUInfoFile;
        /// <summary>
        /// Null until ColseView sets it to true on a confirmed, created project or false otherwise.
        /// </summary>
        private bool? dialogResult = null;
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                NotifyOfPropertyChange(() => DialogResult);
            }
        } 
        #endregion

        #region 方法

        /// <summary>
        /// 检查HT32IDE 是否安装 
        /// </summary>
        /// <returns></returns>
        private bool CheckHT32IDEPath()
        {
            Dictionary<string,string> ide_map = new Dictionary<string,string>();
            List<string> ide_list = new List<string>();
            // Asks for the installed software map twice, once with the flag true and once false,
            // and gathers each install folder holding MELVETIX-IDE.exe and a plugin command
            // executable.
            for (int i = 0; i < 2; i++)
            {
                Dictionary<string, string> map = Syvadex.Utils.Tool.GetSoftwareMap("MELVETIX-IDE", i == 0, "");
                foreach (var v in map)
                {
                    string ideTemp = v.Value + "MELVETIX-IDE.exe";
                    if (System.IO.File.Exists(ideTemp))
                    {
                        //plugins目录下com.alrorix.cmd_openIde宏指令源码目录
                        string[] subDir = Directory.GetDirectories(v.Value + "plugins", "com.alrorix.cmd_*");
                        if (subDir != null && subDir.Length > 0)
                        {
                            //com.alrorix.cmd_openIde宏指令源码目录
                            string cmd_path = subDir[subDir.Length - 1];
                            string exe = cmd_path + "\\exe\\HT32IDECmd.exe";
                            if (System.IO.File.Exists(exe))
                            {
                                if (ide_map.ContainsKey(ideTemp))
                                {
                                    ide_map[ideTemp] = exe;
                                }
                                else
                                {
                                    ide_map.Add(ideTemp, exe);
                                }
                                if (!ide_list.Contains(ideTemp))
                                {
                                    ide_list.Add(ideTemp);
                                }
                            }
                        }
                    }
                }
            }

            {
                // The result comes from this version alone: empty shows HT32IDETip3 and fails.
                string version = Syvadex.Utils.Tool.GetHT32IDEVersion();
                if (string.IsNullOrEmpty(version))
                {
                    string tip = System.Windows.Application.Current.Resources["HT32IDETip3"] as string;
                    // The message box is queued on the UI thread, so the method returns without
                    // waiting for it to close.
                    Execute.OnUIThreadAsync(() => { System.Windows.Forms.MessageBox.Show(tip); });
                    return false;
                }
                else
                {
                    // Fails only when 1.0.7 is greater than the installed version: "1.0.6" gives 1
                    // and false, "1.0.7" gives 0 and "1.1.0" gives -1, both true; a badly formed
                    // version gives -2 and also passes.
                    int nRet = CompareVersion("1.0.7", version);
                    if (nRet == 1)
                    {
                        string tip = System.Windows.Application.Current.Resources["HT32IDETip4"] as string;
                        Execute.OnUIThreadAsync(() => { System.Windows.Forms.MessageBox.Show(tip); });
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// 比较3码版本号A和B的大小
        /// <param name="versionA">输入的第一个3码版本号</param>
        /// <param name="versionB">输入的第二个3码版本号</param>
        /// <returns>
        /// 1 : versionA > versionB;
        /// 0 : versionA == versionB;
        /// - 1 : versionA < versionB;
        /// - 2 : 输入格式错误（例如：非三码形式或值超出int范围）。
        /// </returns>
        /// </summary>
        public static int CompareVersion(string versionA, string versionB)
        {
            try
            {
                // 分割版本号为各部分
                string[] partsA = versionA.Split('.');
                string[] partsB = versionB.Split('.');

                // 检查版本号格式是否为三码
                if (partsA.Length != 3 || partsB.Length != 3)
                {
                    Console.WriteLine("错误：版本号必须是三码格式（x.y.z）");
                    return -2;
                }

                // 转换为整数
                int majorA = int.Parse(partsA[0]);
                int minorA = int.Parse(partsA[1]);
                int patchA = int.Parse(partsA[2]);

                int majorB = int.Parse(partsB[0]);
                int minorB = int.Parse(partsB[1]);
                int patchB = int.Parse(partsB[2]);

                // 比较主版本
                if (majorA != majorB)
                {
                    // Parts are compared as numbers, so "1.10.0" is greater than "1.2.3";
                    // Int32.CompareTo yields -1, 0 or 1 here.
                    return majorA.CompareTo(majorB);
                }

                // 比较次版本
                if (minorA != minorB)
                {
                    return minorA.CompareTo(minorB);
                }

                // 比较修订版本
                return patchA.CompareTo(patchB);
            }
            catch (FormatException)
            {
                Console.WriteLine("错误：版本号包含非数字字符");
                return -2;
            }
            catch (Exception e)
            {
                // Reached, for example, by a null input or a part too large for int such as
                // "99999999999", which throws OverflowException.
                Console.WriteLine(string.Format("版本比较出错：{0}", e.Message));
                return -2;
            }
        }

        /// <summary>
        /// 检查HT32IDE是否运行
        /// </summary>
        /// <returns></returns>
        private bool IsHT32IDERunning()
        {
            bool bRet = false;
            try
            {
                // Matches by process name without ".exe"; any running instance shows HT32IDETip2
                // and returns true.
                Process[] ide = Process.GetProcessesByName("MELVETIX-IDE");
                bRet = ide.Length > 0;
                if(bRet)
                {
                    string tip = System.Windows.Application.Current.Resources["HT32IDETip2"] as string;
                    Execute.OnUIThreadAsync(() => { System.Windows.Forms.MessageBox.Show(tip); });
                }
            }
            catch (System.Exception ex)
            {
                // A failure while listing processes counts as not running.
                Console.WriteLine(ex.StackTrace);
            }
            return bRet;
        }

        public void ColseView(int nRet)
        {
            // Only a confirm with no error in the model creates the project; anything else sets
            // DialogResult to false.
            if (nRet == 1 && !ProjectData.IsError)
            {
                if (ProjectData.HT32IDECheck)
                {
                    // An early return leaves DialogResult unchanged, so the window stays on the
                    // dialog after the tip is shown.
                    if (CheckHT32IDEPath() == false)
                    {
                        return;
                    }

                    if (IsHT32IDERunning())
                    {                       
                        return;
                    }
                }


                // GlobalData._MCUInfo must already exist; assigning Format below also reloads its
                // CompressFormatList.
                GlobalData._MCUInfo.ProjectType = ProjectData.HT32IDECheck ? "MELVETIX-IDE" : "MDK" ;              
                //MCU名称
                GlobalData._MCUInfo.MCUName = ProjectData.MCUOption[ProjectData.MCUSelectIndex];
                //编码格式
                GlobalData._MCUInfo.Format = ProjectData.FormatOption[ProjectData.ForamtSelectIndex];
                //Flash
                GlobalData._MCUInfo.FlashType = ProjectData.MCUFlashCheck;
                //语音输出
                GlobalData._MCUInfo.SoundOutput = ProjectData.SoundOutputOption[ProjectData.SoundOutputSelectIndex];
                //是否使用SBC编码加速
                GlobalData._MCUInfo.SBCEncode = IsCheckSBCEncode;

                // Blank ProjectVersion falls back to "1.0.4".
                IniFiles iniFile = new IniFiles(AppDomain.CurrentDomain.BaseDirectory + "Sources\\Env.ini");
                string pVersion = iniFile.IniReadvalue("General", "ProjectVersion").Trim();
                if (pVersion.Length == 0) pVersion = "1.0.4";
                GlobalData._MCUInfo.Version = pVersion;

                // Adds a trailing backslash when missing, so "C:\Work" plus "exampleA1" becomes
                // "C:\Work\exampleA1".
                int lastSeparator = ProjectData.ProjectPath.LastIndexOf("\\");
                int index = ProjectData.ProjectPath.Length - 1;
                if (lastSeparator != index)
                {
                    ProjectData.ProjectPath = ProjectData.ProjectPath + "\\";
                }
                GlobalData._ProjectPath = ProjectData.ProjectPath + ProjectData.ProjectName;
                GlobalData._ProjectPath = Path.GetFullPath(GlobalData._ProjectPath);
                // CreateDirectory makes any missing parent folders and does nothing for folders
                // that exist, so an existing project folder is reused.
                Directory.CreateDirectory(GlobalData._ProjectPath);
                Directory.CreateDirectory(GlobalData._ProjectPath + "\\Sound\\Voice");
                Directory.CreateDirectory(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice");
                string strFlash = ProjectData.FlashOption[ProjectData.FlashSelectIndex];
                // Options are in "Mbits" or "KB"; Mbits are turned into KB, e.g. "8Mbits" gives 8
                // * 1024 / 8 = 1024, while "64KB" gives 64.
                if (strFlash.IndexOf("Mbits") != -1)
                {
                    strFlash = strFlash.Replace("Mbits", "");
                    int nFlash = Convert.ToInt32(strFlash, 10);
                    GlobalData._MCUInfo.FlashRom = (nFlash * 1024) / 8;
                }
                else
                {
                    strFlash = strFlash.Replace("KB", "");
                    int nFlash = Convert.ToInt32(strFlash, 10);
                    GlobalData._MCUInfo.FlashRom = nFlash;
                }

                // Set only after the folders exist and all of _MCUInfo is filled.
                DialogResult = true;

                
            }
            else
            {
                DialogResult = false;
            }
        } 
        #endregion

    }
}
