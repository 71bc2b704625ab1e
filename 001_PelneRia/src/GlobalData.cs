using PelneRia.ViewModels;
using System.Collections.ObjectModel;

namespace PelneRia
{
    public static class GlobalData
    {
        /// <summary>
        /// 全局声库数据
        /// </summary>
        public static ObservableCollection<string> _VoiceCol = null;
        /// <summary>
        /// 声库时长
        /// </summary>
        public static ObservableCollection<string> _VoiceLengthCol = null;
        /// <summary>
        /// 工程路径
        /// </summary>
        public static string _ProjectPath { get; set; }
        /// <summary>
        /// Hvw文件路径
        /// </summary>
        public static string _HvwPath { get; set; }

        /// <summary>
        /// Never created in this class. It must be assigned before the new-project dialog confirms,
        /// because that dialog only sets its properties.
        /// </summary>
        public static SelectMCUInfo _MCUInfo { get; set; }

        /// <summary>
        /// 当前工程是否保存
        /// </summary>
        public static bool _bSaveProject { get; set; }

        /// <summary>
        /// 支持导入为背景音导入的格式合集
        /// </summary>
        public static ObservableCollection<string> SupportForamtList = null;

    }
}
