/*
 * Manages the voice-clip list of a project. Each row is a VoiceEditModel, and the list ends with
 * the "+" row OriginalEdit; new clips are inserted before it. Clips picked in a file dialog go
 * through several steps: they are staged in Sound\Temp, converted from MP3, resampled into
 * Sound\Temp\Voice by external tools, and encoded to a .bin with SBC or an Effect encoder. Each
 * added row's encoded size is charged to the shared GlobalData._MCUInfo.AlreadyUseRomSize, which
 * SetProgress draws as a ROM bar. Row property changes either play a clip or re-encode it on a
 * worker task. "Save" and "Open" messages write and read the list in Sound\Setting.ini, and
 * GeneratrData writes the clip table and data for the firmware build.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Keys = System.Windows.Input.Key;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;
using Syvadex.Utils;
using PelneRia.Models;
using PelneRia.Services;


namespace PelneRia.ViewModels
{
    [Export(typeof(VoiceEditViewModel))]
    public class VoiceEditViewModel : PropertyChangedBase,
         IHandle<UpdateDataMessage>,
        IHandle<MyActionMessage>
    {
        #region 参数
        /// <summary>
        /// Aggregator taken from IoC in the constructor. It delivers the two handled message types
        /// and carries every message this class publishes.
        /// </summary>
        private readonly IEventAggregator _event;
        /// <summary>
        /// Each row except the last is one clip, and its Order is its 1-based position in this
        /// list. The last row is OriginalEdit.
        /// </summary>
        private ObservableCollection<VoiceEditModel> _MyVoiceEdit;              // 数据集合

        /// <summary>
        /// The add-button row, which has no clip. Code tells it apart from clip rows by AddbtnLabel
        /// "+", while clip rows carry "-".
        /// </summary>
        public VoiceEditModel OriginalEdit;

        /// <summary>
        /// One player shared by all rows. Manual LoadedBehavior means a clip starts only when
        /// Play() is called on it.
        /// </summary>
        private MediaElement _mediaElementObject;

        /// <summary>
        /// Filled once in the constructor with the five labels split from the comma list. Rows get
        /// their own rate labels from GetBitRateCol.
        /// </summary>
        public ObservableCollection<string> MyCompressOption;                  //比特率下拉列表

        #endregion


        #region 构造函数

        [ImportingConstructor]
        public VoiceEditViewModel()
        {

            // Subscribe registers this instance for both IHandle message types before any row
            // exists.
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
            // The grid starts enabled; AddAndEncodeVoice turns it off while it encodes.
            _EnableDataGrid = true;

            //创建一个table button
            OriginalEdit = new VoiceEditModel();
            OriginalEdit.ShowAddbtn = true;
            // ShowControl false hides the per-clip editors for this row. The "+" label is what the
            // rest of the class tests to find the end of the clip list.
            OriginalEdit.AddbtnLabel = "+";
            OriginalEdit.ShowControl = false;


            string compress = "160-bit,240-bit,320-bit,480-bit,640-bit";
            this.MyCompressOption = new ObservableCollection<string>(compress.Split(','));

            _MyProgressData = new ProgressData();

            _MyVoiceEdit = new ObservableCollection<VoiceEditModel>();
            // Hooked before Init runs, so OriginalEdit and every later row added through the list
            // get ViewModelPropertyChanged attached.
            _MyVoiceEdit.CollectionChanged += Sub_CollectionChanged;

            _mediaElementObject = new MediaElement();

            // When a clip finishes, the playing row's Play flag is reset.
            _mediaElementObject.MediaEnded += new RoutedEventHandler(player_MediaEnded);

            _mediaElementObject.LoadedBehavior = MediaState.Manual;

            Init();
        }

        #endregion

        #region 初始化界面数据
        /// <summary>
        /// Resets to a list holding only the "+" row and empties the global name and length lists.
        /// SetProgress runs first and draws the current ROM total. AlreadyUseRomSize is left as it
        /// is.
        /// </summary>
        public void Init()
        {
            SetProgress();
            MyVoiceEdit.Clear();
            MyVoiceEdit.Add(OriginalEdit);

            // Read and AddAndEncodeVoice append one name and one length to these lists for each
            // clip they add.
            GlobalData._VoiceCol.Clear();
            GlobalData._VoiceLengthCol.Clear();

        }
        #endregion

        #region 建立动态数据监听
        /// <summary>
        /// Gives each row added to the list a ViewModelPropertyChanged subscription and takes it
        /// away from rows removed one by one. A Reset, which Clear raises, falls into neither
        /// branch.
        /// </summary>
        private void Sub_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && args.OldItems != null)
            {
                foreach (VoiceEditModel item in args.OldItems)
                {
                    if (item != null)
                    {
                        item.PropertyChanged -= ViewModelPropertyChanged;
                    }
                }
            }
            else if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (VoiceEditModel item in args.NewItems)
                {
                    if (item != null)
                    {
                        item.PropertyChanged += ViewModelPropertyChanged;
                    }
                }
            }
        }

        public void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as VoiceEditModel;

            if (e.PropertyName.Equals("Play"))
            {
                // Closes the player first, so any change of Play ends the current playback,
                // whether it turns Play on or off.
                MediaElementObject.Close();

                if (item.Play)
                {
                    // MP3 clips are played from the WAV made at import, e.g. song.mp3 plays
                    // Sound\Temp\Voice\song.wav.
                    string filename=item.FielName;
                    if (item.FielName.ToLower().EndsWith(".mp3"))
                        filename = item.FielName.Substring(0, item.FielName.LastIndexOf('.')) + ".wav";

                    MediaElementObject.Source = new Uri(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + filename);
                    MediaElementObject.Play();
                    // Other rows still marked Play are cleared. A row with the same file name is
                    // skipped, so the clip just started is the one left marked.
                    var stemps = MyVoiceEdit.Where(p => p.Play == true && p.FielName != item.FielName);
                    foreach (VoiceEditModel tmp in stemps)
                    {
                        if (tmp.AddbtnLabel != "+")
                        {
                            // The handler is detached around the write because setting Play raises
                            // "Play" on the other row. That would re-enter this method and close
                            // the player that was just started.
                            tmp.PropertyChanged -= ViewModelPropertyChanged;
                            tmp.Play = false;
                            tmp.PropertyChanged += ViewModelPropertyChanged;
                        }
                    }
                }
            }
            else if (e.PropertyName.Equals("CompressSelectIndex")
                || e.PropertyName.Equals("BnadwidthSelectIndex")
                || e.PropertyName.Equals("ForamtSelectIndex"))
            {
                // The format name is read on the UI thread before the task starts, so the task
                // encodes with the choice made at this change.
                string sEncodeFormat = item.ForamtOption[item.ForamtSelectIndex];
                // Editing of this row's encode settings stays locked until the task unlocks it
                // again. The project is marked unsaved at once.
                item.CanChangeEncode = false;

                GlobalData._bSaveProject = false;

                // Runs on a worker thread. It takes the row's old byte size off the ROM total,
                // re-encodes the clip's WAV in Temp\Voice, stores the new size in bytes, adds it
                // back and redraws the bar.
                Action ReEncode = delegate()
                {
                    // 减去旧数据
                    lock (GlobalData._MCUInfo) GlobalData._MCUInfo.AlreadyUseRomSize -= item.EncodeSize;

                    string FileName = item.FielName;
                    if (FileName.ToLower().EndsWith(".mp3"))
                        FileName = FileName.Substring(0, FileName.LastIndexOf('.')) + ".wav";

                    // Starts as the old byte count; each path below replaces it with a word count.
                    int Size = item.EncodeSize;

                    string waveFullPath = GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + FileName;

                    try
                    {
                        if ("SBC" == sEncodeFormat)
                        {
                            // SBC gets the row's bandwidth and its compress value times 50 as bit
                            // rate. DoEncode_SBC accepts only multiples of 800 from 8000 to 48000;
                            // e.g. a compress value of 320 gives 16000.
                            Size = DoEncode_SBC(waveFullPath, item.GetBandwidth(), item.GetCompress() * 50);
                        }
                        else
                        {
                            // Any other format name selects the tool Tools\HT_<format>_Encode.exe
                            // through DoEncode_Effect.
                            Size = DoEncode_Effect(waveFullPath, sEncodeFormat);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A step that throws leaves the old encode, whose size is counted again,
                        // and the row is unlocked below.
                        Size = item.EncodeSize / 2;
                        MessageBox.Show(ex.Message);
                    }
                    item.CanChangeEncode = true;

                    // Encoders return 16-bit word counts and the row keeps bytes, e.g. 5000 words
                    // are stored as 10000. A failed encode returns 0 and is stored as 0.
                    item.EncodeSize = Size * 2;    //unit : byte

                    // 添加新数据
                    lock (GlobalData._MCUInfo) GlobalData._MCUInfo.AlreadyUseRomSize +=item.EncodeSize;


                    SetProgress();

                };

                // The task is started and not awaited, so the handler returns while the encode
                // still runs.
                Task MyT = new Task(ReEncode);
                MyT.Start();

                // The SBC tip appears only when the format itself changed to SBC and other formats
                // were on offer. It shows while the encode is still running.
                if (e.PropertyName.Equals("ForamtSelectIndex") && (item.ForamtOption.Count > 1 && sEncodeFormat.Equals("SBC")))
                {
                    System.Windows.MessageBox.Show((string)System.Windows.Application.Current.FindResource("SBCTip"), "Tip");
                }
            }
        }
        #endregion

        #region 生成图片
        /// <summary>
        /// Builds the firmware clip table: one count word, then six 16-bit words per clip, then
        /// each clip's .bin data. The six words are rate/format, compress/bandwidth, start address
        /// low and high, and size low and high. With FlashType set, table and data go into
        /// Encode\voice_data.c as one C array. Otherwise voice_data.c gets a one-entry stub, and
        /// the words and clip files go raw into Encode\voice_data.bin. Returns false if writing
        /// threw.
        /// </summary>
        public bool GeneratrData()
        {
            bool bReturn = true;

            // The count leaves out the "+" row at the end.
            int VoiceNumber = MyVoiceEdit.Count - 1;

            List<UInt32> voice_list = new List<UInt32>(VoiceNumber * 6 + 1);

            List<string> FilePathCol = new List<string>();

            voice_list.Add((uint)VoiceNumber);

            // Data begins right after the header, so the first clip's address is 1 + 6 × count
            // words; e.g. 3 clips start at word 19.
            int len = VoiceNumber * 6 + 1;

            long addr = len;

            // Addresses and sizes are kept in 16-bit words; with FlashType clear the written
            // values are doubled.
            int nRate = GlobalData._MCUInfo.FlashType ? 1 : 2;

            // Format codes for the table. A name not in this map falls back to channel count minus
            // one, never below 0.
            Dictionary<string, int> dicFormat = new Dictionary<string, int>();

            dicFormat.Add("SBC", 0);
            dicFormat.Add("PCM12", 2);
            dicFormat.Add("ADPCM", 3);

            foreach (VoiceEditModel item in MyVoiceEdit)
            {
                // Stops at the "+" row, which is last.
                if (item.AddbtnLabel.Equals("+"))
                    break;

                // Queues the clip's encoded file by base name, e.g. song.mp3 → song.bin, read from
                // Temp\Voice below.
                FilePathCol.Add(item.FielName.Substring(0, item.FielName.LastIndexOf('.')) + ".bin");    //Wave bin file


                int iFormat = 0;

                string sFormatString = item.ForamtOption[item.ForamtSelectIndex];

                if (dicFormat.ContainsKey(sFormatString))
                {
                    iFormat = dicFormat[sFormatString];
                }
                else
                {
                    iFormat = (item.nChannel - 1);
                    if (iFormat < 0)
                        iFormat = 0;
                }

                // First clip word: sample rate / 5, shifted left by 2, with the format code in the
                // low two bits. For example, 16000 Hz with ADPCM gives 3200 << 2 + 3 = 12803.
                UInt32 tmp = (UInt32)item.SampleRate / 5;
                tmp <<= 2;
                tmp += (UInt32)iFormat;

                voice_list.Add(tmp);


                // Second clip word: the compress value shifted left by four, with the bandwidth in
                // the low four bits.
                tmp = (UInt32)item.GetCompress();
                tmp <<= 4;
                tmp += (UInt32)item.GetBandwidth();

                voice_list.Add(tmp);

                // Start address split into two 16-bit words, e.g. 70000 (0x11170) gives 0x1170
                // then 0x0001.
                UInt32 addrtmp = (UInt32)(addr * nRate);
                voice_list.Add(addrtmp & 0x0000FFFF);           //Addr low 16 bits
                voice_list.Add((addrtmp >> 16) & 0x0000FFFF);   //Addr hight 16 bits


                // EncodeSize is in bytes, so halving gives words. addr then moves on by this word
                // count, not the scaled one, so clips follow back to back.
                UInt32 size = (UInt32)(item.EncodeSize / 2);

                UInt32 sizetmp = size * (uint)nRate;

                voice_list.Add(sizetmp & 0x0000FFFF);
                voice_list.Add((sizetmp >> 16) & 0x0000FFFF);

                addr += size;
               
            }

            // The C source is written in both branches; only its content differs.
            String filename = GlobalData._ProjectPath + "\\Encode\\" + "voice_data.c";


            // 128M  64M  Set_NV_DataBase by SPI
            if (GlobalData._MCUInfo.FlashType)
            {
                try
                {

                    foreach (string item in FilePathCol)
                    {
                        // Each .bin is folded into little-endian 16-bit words appended after the
                        // header; an odd last byte is not added.
                        byte[] buffer = File.ReadAllBytes(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + item);

                        for (int i = 0; i < buffer.Length / 2; i++)
                        {
                            UInt32 tmp = buffer[i * 2 + 1];
                            tmp <<= 8;
                            tmp += buffer[i * 2];

                            voice_list.Add(tmp);
                        }
                    }

                    StringBuilder sb = new StringBuilder("");

                    // The declared length is the full word count, header plus data.
                    sb.Append(string.Format("const unsigned short\t__voice_table[{0}]=", voice_list.Count));

                    sb.Append("\r\n{\r\n");

                    for (int i = 0; i < voice_list.Count; i++)
                    {
                        // Each word is printed as four lower-case hex digits, padded with zeros
                        // and cut to the last four; e.g. 26 becomes 0x001a.
                        string stmp = string.Format("000{0}", voice_list[i].ToString("X").ToLower());
                        if (stmp.Length > 4)
                            stmp = stmp.Substring(stmp.Length - 4);

                        stmp = "0x" + stmp + ",";

                        // A line break goes before every eighth entry, giving rows of eight
                        // values.
                        if (i % 8 == 0)
                            stmp = "\r\n    " + stmp;

                        sb.Append(stmp);
                    }

                    sb.Append("\r\n};\r\n");

                    File.WriteAllText(filename, sb.ToString(), System.Text.Encoding.UTF8);

                }
                catch (System.Exception e)
                {
                    // The error is only written to the console; callers learn of it through the
                    // return value.
                    bReturn = false;
                    System.Console.WriteLine(e.Message);
                }
            }
            // 16M Set_NV_DataBase by EEPRom
            else
            {
                // Header words and clip data go raw into this file, while voice_data.c gets a
                // placeholder array of one zero.
                String datafname = GlobalData._ProjectPath + "\\Encode\\" + "voice_data.bin";

                int block = 4096;

                // The header is laid out little-endian here, two bytes per word. The same buffer
                // is then reused to copy each clip file in 4096-byte blocks.
                byte[] buffer = new byte[block];
                int i = 0;

                for (int j = 0; j < voice_list.Count; j++)
                {
                    buffer[j * 2] = (byte)(voice_list[j] & 0x000000FF);
                    buffer[j * 2 + 1] = (byte)((voice_list[j] >> 8) & 0x000000FF);
                    // i ends as the number of header bytes, which is written first.
                    i += 2;
                }

                try
                {
                    String datastr = "const unsigned short\t__voice_table[]=\r\n{\r\n    0\r\n};";

                    StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
                    sw.Write(datastr);
                    sw.Close();


                    using (FileStream fs = File.Open(datafname, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(buffer, 0, i);

                        foreach (string item in FilePathCol)
                        {
                            using (FileStream reader = File.OpenRead(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + item))
                            {

                                while ((i = reader.Read(buffer, 0, block)) > 0)
                                    fs.Write(buffer, 0, i);
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    bReturn = false;
                    System.Console.WriteLine(e.Message);
                }
            }


            return bReturn;

        }

        #endregion

        #region 保存到文件
        /// <summary>
        /// Writes the clip list to Sound\Setting.ini, starting from a fresh copy of the
        /// Sources\Setting.ini template. Each clip N gets ten keys from VoiceN_Name to
        /// VoiceN_Start_Address. Sizes are written in words (bytes / 2), so Read doubles them back.
        /// </summary>
        void Save()
        {
            //文件名
            string SectionName = "Voice";

            //copy ini file 
            File.Copy(System.Windows.Forms.Application.StartupPath + @"\Sources\Setting.ini",
                GlobalData._ProjectPath + "\\Sound\\Setting.ini", true);

            IniFiles inifile = new IniFiles(GlobalData._ProjectPath + "\\Sound\\Setting.ini");


            //MyVoiceEdit.Count -1  当前实际数据总数
            int VoiceNumber = MyVoiceEdit.Count - 1;

            // Number leaves out the "+" row.
            inifile.IniWritevalue(SectionName, "Number", VoiceNumber.ToString());

            //compute startAddr
            int len = VoiceNumber * 6 + 1;

            int nIndex = 1;
            long addr = len;
            long startaddr = 0;
            long lastsize = 0;

            //update every data

            foreach (VoiceEditModel item in MyVoiceEdit)
            {

                //这是最后一个，前面已经把数据取完了

                if (item.AddbtnLabel.Equals("+"))
                    break;

                // Each start is the previous start plus the previous clip's word count, beginning
                // at the header length. For example, two clips of 100 and 50 words start at 13 and
                // 113, the same addresses GeneratrData computes.
                startaddr = addr + lastsize;
                lastsize = item.EncodeSize / 2;



                addr = startaddr;

                string cell = string.Format("{0}{1}", SectionName, nIndex);

                // Key suffixes pair with the values below by index; both arrays must keep the same
                // order.
                string[] keySuffixes = { "_Name", "_Format", "_Channel", "_SampleRate", "_Length", "_Compress_Index", "_BandWidth_Index", "_Original_Size", "_Encode_Size", "_Start_Address" };

                // The format is stored by name, while compress and bandwidth are stored as list
                // indexes, which Read restores the same way.
                string[] values = { item.FielName, item.ForamtOption[item.ForamtSelectIndex], item.nChannel.ToString(),

                        item.SampleRate.ToString(), item.VoiceLength,
                        item.CompressSelectIndex.ToString(), item.BnadwidthSelectIndex.ToString(),
                        (item.CodeSize / 2).ToString(),
                        (item.EncodeSize / 2).ToString(),
                        startaddr.ToString()
                       };

                for (int j = 0; j < keySuffixes.Length; j++)
                {
                    inifile.IniWritevalue(SectionName, cell + keySuffixes[j], values[j]);
                }

                nIndex++;
            }


        }
        #endregion

        #region 从文件读取
        /// <summary>
        /// Rebuilds the list from Sound\Setting.ini after Init empties it. For each VoiceN entry it
        /// copies the clip's .wav, .bin and .mp3 from Sound\Voice into Sound\Temp\Voice and rereads
        /// the WAV header for channels, rate and length. It then restores the saved choices and
        /// sizes and adds the size to the ROM total. Entries whose file is not in Temp\Voice are
        /// skipped.
        /// </summary>
        void Read()
        {
            Init();

            //文件名
            String SectionName = "Voice";

            IniFiles inifile = new IniFiles(GlobalData._ProjectPath + "\\Sound\\Setting.ini");

            //读取总数
            string Number = inifile.IniReadvalue(SectionName, "Number");

            int nNumber = GlobalFuntion.String2Int(Number);

            int nIndex = 1;

            // One option list is created here and shared by every restored row.
            ObservableCollection<string> FormatOption = new ObservableCollection
                <string>(GlobalData._MCUInfo.CompressFormatList);

            for (int i = 1; i <= nNumber; i++)
            {
                //建立一个Note对象
                VoiceEditModel Note = new VoiceEditModel();
                Note.CanChangeEncode = true;
                Note.ShowAddbtn = true;
                Note.AddbtnLabel = "-";
                Note.ShowControl = true;

                Note.Foramt = GlobalData._MCUInfo.Format;
                Note.ForamtOption = FormatOption;

                Note.FielName = inifile.IniReadvalue(SectionName,
                    string.Format("{0}{1}_Name", SectionName, i));

                string Format = inifile.IniReadvalue(SectionName,
                    string.Format("{0}{1}_Format", SectionName, i)).Trim();

                // An empty format falls back to SBC.
                if (string.IsNullOrEmpty(Format))
                    Format = "SBC";

                // A name missing from the MCU's format list gives index -1.
                Note.ForamtSelectIndex = FormatOption.IndexOf(Format);


               

                //复制数据
                string FileNameTemp = Note.FielName;
                // Base name up to the last dot, e.g. intro.mp3 → intro. Each of its three file
                // kinds that exists is copied into the temp folder, overwriting what is there.
                int strpos = FileNameTemp.LastIndexOf(".");

                FileNameTemp = FileNameTemp.Substring(0, strpos);
                string[] StrList = { ".wav", ".bin", ".mp3" };
                string TempPath = GlobalData._ProjectPath + @"\Sound\Voice\";
                string Sound_TempPath = GlobalData._ProjectPath + @"\Sound\Temp\Voice\";
                string SrcPath = "";
                foreach (var item in StrList)
                {
                    SrcPath = TempPath + FileNameTemp + item;
                    if (File.Exists(SrcPath))
                    {
                        File.Copy(SrcPath, Sound_TempPath + FileNameTemp + item, true);
                    }
                }


                string TempFileName = GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + Note.FielName;

                // Only clips found in Temp\Voice are restored. For an MP3 the WAV beside it must
                // also exist, and the header is read from that WAV.
                if (File.Exists(TempFileName))
                {

                    if (TempFileName.ToLower().EndsWith(".mp3"))
                    {
                        TempFileName = TempFileName.Substring(0, TempFileName.Length - 4) + ".wav";
                        if (!File.Exists(TempFileName))
                            continue;
                    }

                    GlobalData._VoiceCol.Add(Note.FielName);

                    // nIndex counts restored clips only, so rows keep positions without gaps even
                    // when entries were skipped.
                    Note.Order = nIndex;



                    GetVoiceInfo vGetInfo = new GetVoiceInfo();

                    WavInfo vWave = vGetInfo.GetWavInfo(TempFileName);


                    Note.nChannel = vWave.wchannels;
                    Note.SampleRate = (Int32)vWave.dwsamplespersec;
                    Note.VoiceLength = vWave.duration.ToString("0.00");


                    GlobalData._VoiceLengthCol.Add(Note.VoiceLength);

                    // Compression labels are rebuilt from the WAV's rate; only the chosen index
                    // comes from the file.
                    Note.CompressOption = GetBitRateCol(Note.SampleRate);

                    Note.CompressSelectIndex = GlobalFuntion.String2Int(inifile.IniReadvalue(SectionName,
                    string.Format("{0}{1}_Compress_Index", SectionName, i)));

                    ObservableCollection<string> t = new ObservableCollection<string>();

                    // Bandwidth labels are rate / 2 / 16000 times 10, 12 and 14; e.g. 16000 Hz
                    // gives 5.00, 6.00 and 7.00.
                    double double_tmp = 1.0 * Note.SampleRate / 2 / 16000 * 10;

                    Number = double_tmp.ToString("0.00");
                    t.Add(Number);

                    double_tmp = 1.0 * Note.SampleRate / 2 / 16000 * 12;
                    Number = double_tmp.ToString("0.00");
                    t.Add(Number);

                    double_tmp = 1.0 * Note.SampleRate / 2 / 16000 * 14;
                    Number = double_tmp.ToString("0.00");
                    t.Add(Number);

                    Note.BnadwidthOption = t;

                    Note.BnadwidthSelectIndex = GlobalFuntion.String2Int(inifile.IniReadvalue(SectionName,
                        string.Format("{0}{1}_BandWidth_Index", SectionName, i)));

                    // Sizes were saved in words and rows keep bytes, so each is doubled back.
                    Note.CodeSize = GlobalFuntion.String2Int(inifile.IniReadvalue(SectionName,
                        string.Format("{0}{1}_Original_Size", SectionName, i))) * 2;

                    Note.EncodeSize = GlobalFuntion.String2Int(inifile.IniReadvalue(SectionName,
                        string.Format("{0}{1}_Encode_Size", SectionName, i))) * 2;

                    // Each restored clip is charged to the ROM total, which Init left untouched.
                    GlobalData._MCUInfo.AlreadyUseRomSize += Note.EncodeSize;

                    //添加到MyVoiceEdit
                    MyVoiceEdit.Insert(Note.Order - 1, Note);

                    SetProgress();

                    nIndex++;
                }
            }
        }
        #endregion

        #region 获取可选的码率
        /// <summary>
        /// Builds the five compression labels for a sample rate: 160, 240, 320, 480 and 640, each
        /// times rate / 320, shown in kbps with one decimal. For example, 16000 Hz gives 8.0, 12.0,
        /// 16.0, 24.0 and 32.0 Kbps.
        /// </summary>
        private ObservableCollection<string> GetBitRateCol(int SampleRate)
        {
            ObservableCollection<string> dd = new ObservableCollection<string>();

            double tmp = 160.0 *(SampleRate / 320.0) /1000;
            string str = tmp.ToString("0.0") + " Kbps";
            dd.Add(str);

            tmp = 240.0 * (SampleRate / 320.0) / 1000;
            str = tmp.ToString("0.0") + " Kbps";
            dd.Add(str);

            tmp = 320.0 * (SampleRate / 320.0) / 1000;
            str = tmp.ToString("0.0") + " Kbps";
            dd.Add(str);

            tmp = 480.0 * (SampleRate / 320.0) / 1000;
            str = tmp.ToString("0.0") + " Kbps";
            dd.Add(str);

            tmp = 640.0 * (SampleRate / 320.0) / 1000;
            str = tmp.ToString("0.0") + " Kbps";
            dd.Add(str);

            return dd;
        }

        #endregion

        #region Implementation of IHandle

        public void Handle(UpdateDataMessage message)
        {

            // Only "Save" and "Open" are acted on; any other string is ignored.
            switch (message.Str)
            {

                //save
                case "Save":
                    Save();

                    break;
                //Read
                case "Open":

                    Read();


                    break;

            }
        }

        /// <summary>
        /// Only "DeleteVoice" is acted on, with sMessage holding the row's file name. The clip's
        /// files in Temp\Voice are deleted, its size is taken off the ROM total, the row is removed
        /// and later rows are renumbered.
        /// </summary>
        public void Handle(MyActionMessage message)
        {
            switch (message.sAction)
            {
                case "DeleteVoice":

                    string fullPath = message.sMessage;

                    // Cuts the name at its last dot to get the base name whose files are deleted
                    // from Temp\Voice.
                    int strpos = fullPath.LastIndexOf(".");
                    fullPath = fullPath.Substring(0, strpos);

                    Mouse.OverrideCursor = Cursors.Wait;

                    GlobalFuntion.DeleteTargetFile(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice", fullPath);

                    Mouse.OverrideCursor = null;

                    // The row is found by exact file name, and its Order then locates it in the
                    // list.
                    VoiceEditModel temp=MyVoiceEdit.FirstOrDefault(p=>p.FielName == message.sMessage);

                    // Order is 1-based, so the row sits at index order - 1. Its EncodeSize comes
                    // off the total before the row is removed.
                    int order = temp.Order;
                    
                    //try to reduce EncodeSize
                    lock (GlobalData._MCUInfo) GlobalData._MCUInfo.AlreadyUseRomSize -= MyVoiceEdit[order-1].EncodeSize;

                    MyVoiceEdit.RemoveAt(order - 1);


                    // Later rows still hold their old numbers and are renumbered from the freed
                    // number up; e.g. deleting 2 of 4 turns 3 and 4 into 2 and 3.
                    var list = MyVoiceEdit.Where(p => p.Order > order);

                    foreach (VoiceEditModel item in list)
                    {
                        if (item.AddbtnLabel != "+")
                        {
                            item.Order = order;
                            order++;
                        }
                    }

                    SetProgress();

                    // A delete marks the project unsaved.
                    GlobalData._bSaveProject = false;

                    break;
            }
        }
        #endregion

        #region 按键输入

        /// <summary>
        /// One handler serves both buttons, told apart by their content. "+" imports files on a
        /// worker task: each chosen file not yet in Temp\Voice is staged in Sound\Temp,
        /// preprocessed into Temp\Voice, and has its staging files removed. The files that made it
        /// are then encoded and added. "-" closes the player if it holds that clip and asks for the
        /// delete by message.
        /// </summary>
        public void AddbtnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;

            string buttonstring = button.Content.ToString();


            //前面是添加按钮；否则为删除按钮
            if (buttonstring.Equals("+"))
            {

                //浏览文件
                List<string> VoiceArray = AddFile();


                // A cancelled dialog ends here with nothing changed.
                if (VoiceArray.Count == 0)
                    return;

                Task MyT = new Task(() =>
                {

                    MainViewModel m_MainWindow = IoC.Get<MainViewModel>();
                    // The busy indicator is switched on from the worker task and switched off when
                    // the task ends or fails.
                    m_MainWindow.BusyControl(true, (string)System.Windows.Application.Current.FindResource("Processing"), "");

                    //重合
                    List<string> overlaping = new List<string>(VoiceArray.Count);

                    // Temp\Voice is created on first import.
                    if (!Directory.Exists(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice"))
                    {
                        Directory.CreateDirectory(GlobalData._ProjectPath + "\\Sound\\Temp\\Voice");
                    }

                    foreach (string item in VoiceArray)
                    {
                        // Splits the chosen path at its last backslash, e.g. C:\a\b.wav gives
                        // b.wav.
                        int pos = item.LastIndexOf("\\");

                        string FileName = item.Substring(pos + 1);

                        string temp = item.Substring(0, pos);

                        string desPath = GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + FileName;

                        //过滤重复打开的乐音
                        if (File.Exists(desPath))
                            continue;

                        // Staging in Sound\Temp means the MP3 conversion writes its WAV there, not
                        // beside the chosen file.
                        string srcPath = GlobalData._ProjectPath + @"\Sound\Temp" + @"\" + FileName;

                        File.Copy(item, srcPath, true);

                        // Only files whose preprocessed copy reached Temp\Voice go on to encoding.
                        if (AudioPreprocessing(srcPath, desPath))
                            overlaping.Add(desPath);


                        // Clears the staging files for this base name from Sound\Temp, whether or
                        // not preprocessing succeeded.
                        GlobalFuntion.DeleteTargetFile(GlobalData._ProjectPath + @"\Sound\Temp", FileName.Substring(0, FileName.LastIndexOf('.')));
                    }

                    //添加到列表，进行编码
                    AddAndEncodeVoice(overlaping);

                    m_MainWindow.BusyControl(false, "", "");
                });

                // A file that can't be copied or preprocessed ends the import: the busy indicator
                // is cleared and the error shown.
                MyT.ContinueWith(t =>
                {
                    IoC.Get<MainViewModel>().BusyControl(false, "", "");
                    MessageBox.Show(t.Exception.InnerException.Message);
                }, TaskContinuationOptions.OnlyOnFaulted);

                MyT.Start();

                // Set as soon as the task starts, before any clip has been added.
                GlobalData._bSaveProject = false;

            }

            else
            {
                //判断哪个是删除对象
                int tag = Convert.ToInt32(button.Tag);

                string FileName = MyVoiceEdit[tag-1].FielName;

                if (FileName.ToLower().EndsWith(".mp3"))
                    FileName = FileName.Substring(0, FileName.LastIndexOf('.')) + ".wav";


                if (MediaElementObject != null && MediaElementObject.Source != null)
                {
                    string curSource = MediaElementObject.Source.LocalPath;
                    if (!string.IsNullOrEmpty(curSource))
                    {
                        curSource = curSource.Substring(curSource.LastIndexOf("\\") + 1);
                        if (curSource.Equals(FileName))
                        {
                            MediaElementObject.Close();
                            System.Console.WriteLine("MediaElementObject.Close...");
                        }
                    }
                }

                // Nothing is removed here. A CheckVoice message with the file name is published on
                // the UI thread, and rows are removed only when Handle receives a DeleteVoice
                // message.
                _event.Publish(new MyActionMessage() { sAction = "CheckVoice", sMessage = MyVoiceEdit[tag - 1].FielName }, action => Execute.OnUIThread(action));
            }

        }

        /// <summary>
        /// Makes the clip in Temp\Voice fit the MCU's sample-rate range, read as min~max from the
        /// Limitation key in Env.ini. A clip within range, or any clip when no usable range is set,
        /// is copied as it is; otherwise AudioPreprocessing.exe resamples it. MP3 input is first
        /// turned into a WAV, and on success both the MP3 and its WAV end up in the target folder.
        /// </summary>
        bool AudioPreprocessing(string srcPath, string desPath)
        {
            string correctSrcPath=srcPath;
            string correctDesPath=desPath;

            bool bFromMp3 = srcPath.ToLower().EndsWith(".mp3");
            if (bFromMp3)
            {
                if (!ConvertMp3ToWav(srcPath))
                    return false;

                int pos1 = srcPath.LastIndexOf('.');
                int pos2 = desPath.LastIndexOf('.');

                 correctSrcPath = srcPath.Substring(0,pos1) + ".wav";
                 correctDesPath = desPath.Substring(0, pos2) + ".wav";
            }         

            GetVoiceInfo vGetInfo = new GetVoiceInfo();

            WavInfo vWave = vGetInfo.GetWavInfo(correctSrcPath);

            IniFiles inifile = new IniFiles(System.Windows.Forms.Application.StartupPath + @"\Sources\Env.ini");
            // For example, "8000~16000" gives min 8000 and max 16000. A value without two
            // non-blank parts, or with max below min, leaves both at 0.
            string strLimitation = inifile.IniReadvalue(GlobalData._MCUInfo.MCUName, "Limitation");

            char[] delimiterChars = { '~' };

            string[] split_num = strLimitation.Split(delimiterChars);

            UInt64 unMax = 0;
            UInt64 unMin = 0;

            if (split_num.Length == 2 && !string.IsNullOrWhiteSpace(split_num[0]) && !string.IsNullOrWhiteSpace(split_num[1]))
            {
                unMax = Convert.ToUInt64(split_num[1].Trim());
                unMin = Convert.ToUInt64(split_num[0].Trim());
                if (unMax < unMin)
                {
                    unMin = 0;
                    unMax = 0;
                }
            }

            // unMax 0 means no limit. With 8000~16000, a 16000 Hz clip is copied and a 44100 Hz
            // one is resampled to 16000.
            if (unMax == 0 || (unMax >= vWave.dwsamplespersec && unMin <= vWave.dwsamplespersec))
            {
                File.Copy(correctSrcPath, correctDesPath, true);
            }
            else
            {
                string sAudioPreprocessingPath = correctSrcPath;

                string sTemp = correctDesPath.Substring(0, correctDesPath.LastIndexOf("\\"));

                // Above the range the clip is resampled down to max, mono, mode 1. Below it the
                // clip goes up to min, mono, mode 8. The tool writes into the folder of
                // correctDesPath.
                UInt64 unTargetsampleRate = unMax;
                int nBitDepth = 16;
                int nchannels = 1;
                int unResamplingMode = 1;

                if (vWave.dwsamplespersec < unMin)
                {
                    unTargetsampleRate = unMin;
                    unResamplingMode = 8;
                }

                string sArgument = string.Format("\"{0}\" \"{1}\" {2} {3} {4} {5}", sAudioPreprocessingPath, sTemp,
                    unTargetsampleRate, nBitDepth, nchannels, unResamplingMode);

                Tool.RunExe(System.Windows.Forms.Application.StartupPath + @"\AudioPreprocessing\AudioPreprocessing.exe", sArgument, "");
            }

            // For an MP3 the chosen MP3 is copied next to its new WAV and the staged WAV is
            // deleted. As a result desPath, the MP3 path, exists only when a WAV was made.
            if (bFromMp3 && File.Exists(correctDesPath))
            {
                File.Copy(srcPath, desPath, true);
                File.Delete(correctSrcPath);
            }

            return (File.Exists(desPath));

        }
        /// <summary>
        /// Shows a multi-select WAV/MP3 dialog that opens at the last import folder. The folder of
        /// the first chosen file is saved as the new last folder in the project's Project.hvw and
        /// in Sources\ProjectPath.ini. Returns the chosen paths, or an empty list on cancel.
        /// </summary>
        public List<string> AddFile()
        {
            List<string> fileCol = new List<string>();

            OpenFileDialog dlg = new OpenFileDialog();

            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Multiselect = true; //允许多选

            // Project.hvw is created from the Setting.ini template when missing, so the read below
            // has a file.
            if (File.Exists(GlobalData._ProjectPath + "\\Project.hvw") == false)
            {
                File.Copy(System.Windows.Forms.Application.StartupPath + @"\Sources\Setting.ini",
                    GlobalData._ProjectPath + "\\Project.hvw", true);
            }

            IniFiles inifile = new IniFiles(GlobalData._ProjectPath + "\\Project.hvw");

            ////初始打开路径需要从配置文件中读取
            IniFiles inipath = new IniFiles(System.Windows.Forms.Application.StartupPath + @"\Sources\ProjectPath.ini");

            // Get Last Open Path
            string Path = inifile.IniReadvalue("DATA", "Path1");
            //使用另外的工程位置
            if (Path.Length == 0)
                Path = inipath.IniReadvalue("DATA", "Path1");

            //判断路径
            if (File.Exists(Path))
                dlg.InitialDirectory = Path;
            // The stored path is used as the start folder if it names an existing file or folder.
            if (Directory.Exists(Path))
                dlg.InitialDirectory = Path;

            // Builds "(*.wav;*.mp3)|*.wav;*.mp3" from the comma list; an empty list would give
            // "*.*".
            string Filter = "wav,mp3";

            Filter = Filter.TrimEnd(',');

            if (Filter.Equals(""))
                Filter = "*";
            else
                Filter = Filter.Replace(",", ";*.");

            Filter = "*." + Filter;

            dlg.Filter = "(" + Filter + ")|" + Filter;

            //选中文件
            if (dlg.ShowDialog() == true)
            {
                fileCol.Clear();

                fileCol = new List<string>(dlg.FileNames);
            }

            if (fileCol.Count > 0)
            {
                //保存目录
                int pos = fileCol[0].LastIndexOf("\\");
                // Only the first file's folder is saved; files picked together in one dialog share
                // it.
                Path = fileCol[0].Substring(0, pos);
                //保存为工程文件
                inifile.IniWritevalue("DATA", "Path1", Path);

                //记录下最后的读取目录，用于自己工具使用
                inipath.IniWritevalue("DATA", "Path1", Path);
            }

            return fileCol;
        }

        /// <summary>
        /// Runs MP3ADPCM2WAV.exe with mode 1 on an existing .mp3 and renames its &lt;name&gt;_c.wav
        /// output to &lt;name&gt;.wav beside the MP3. A Console.txt in the app folder is deleted.
        /// Returns whether &lt;name&gt;.wav exists, and false for a path that is not an existing
        /// .mp3.
        /// </summary>
        public static bool ConvertMp3ToWav(string fullPath)
        {
            if (fullPath.ToLower().EndsWith(".mp3") && File.Exists(fullPath))
            {
                string executablePath = string.Format(@"{0}Tools\MP3ToWave\MP3ADPCM2WAV.exe", AppDomain.CurrentDomain.BaseDirectory);
                string sArgument = string.Format("\"{0}\" 1", fullPath);//Argument 1:Convert MP3 to Wave
                Tool.RunExe(executablePath, sArgument, "");


                string temppath = AppDomain.CurrentDomain.BaseDirectory + "Console.txt";

                if (File.Exists(temppath))
                    File.Delete(temppath);


                int pos = fullPath.LastIndexOf('.');

                string FilePath = fullPath.Substring(0, pos);

                string tempwav = FilePath + "_c.wav";
                string wavPath = FilePath + ".wav";

                if (File.Exists(tempwav))
                    File.Move(tempwav, wavPath);

                return File.Exists(wavPath);
            }

            return false;
        }

        /// <summary>
        /// Writes a WAV's raw sample data, datasize bytes from dataStartPosition, to
        /// &lt;name&gt;.pcm beside it. Returns false for a null, missing or non-.wav path, for a
        /// file shorter than datasize plus 44, or when copying throws. With datasize 0 it returns
        /// true and writes nothing.
        /// </summary>
        public static bool ConvertWavToPCM(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath) ||
                !File.Exists(fullPath) ||
                !fullPath.ToLower().EndsWith(".wav"))
            {
                return false;
            }

            GetVoiceInfo vGetInfo = new GetVoiceInfo();

            WavInfo vWave = vGetInfo.GetWavInfo(fullPath);

            bool Empty = true;

            string pcmfullPath = fullPath.Substring(0, fullPath.LastIndexOf('.')) + ".pcm";

            if (vWave.datasize > 0)
            {
                try
                {

                    using (FileStream reader = File.OpenRead(fullPath))
                    {
                        // 44 is the size of a plain WAV header; the file must hold at least that
                        // plus the data.
                        if (vWave.datasize + 44 <= reader.Length)
                        {
                            int block = 4096;

                            reader.Seek(vWave.dataStartPosition, SeekOrigin.Begin);

                            byte[] buffer = new byte[block];

                            long datasizetmp = vWave.datasize;

                            using (FileStream fs = File.Open(pcmfullPath, FileMode.Create, FileAccess.Write))
                            {

                                int readsize = 0;

                                // Copies in 4096-byte blocks until datasize bytes are out, cutting
                                // the last block; e.g. 10000 bytes go as 4096, 4096 and 1808.
                                while ((readsize = reader.Read(buffer, 0, block)) > 0 && datasizetmp > 0)
                                {
                                    if (readsize <= datasizetmp)
                                    {
                                        fs.Write(buffer, 0, readsize);
                                        datasizetmp -= readsize;
                                    }
                                    else
                                    {
                                        fs.Write(buffer, 0, (int)datasizetmp);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                            Empty = false;
                    }
                }
                catch (System.Exception e)
                {
                    Empty = false;
                    System.Console.WriteLine(e.Message);
                }
            }

            return Empty;
        }

        /// <summary>
        /// Encodes each WAV/MP3 path in Temp\Voice and appends a row for each success while the
        /// grid and window are disabled. Each encode runs in its own task, waited on for up to
        /// Encode_Timeout seconds from Env.ini (10 by default). Failures, timeouts and stereo clips
        /// are collected into one message and their files removed. Afterwards the window is enabled
        /// again and an UpdateSentenceCol message is sent.
        /// </summary>
        public void AddAndEncodeVoice(List<string> VoiceList)
        {
            EnableDataGrid = false;

           _event.Publish(new EnableWinodwMessage() { bEnable = EnableDataGrid }, action => Execute.OnUIThreadAsync(action));


            GetVoiceInfo vGetInfo = new GetVoiceInfo();
            // New rows go before the "+" row, starting at its current index.
            int nCurrenVoiceCount = MyVoiceEdit.Count - 1;

            string EncodErrStr = "";

            foreach (string Additem in VoiceList)
            {
                if (Additem.ToUpper().EndsWith(".WAV") || Additem.ToUpper().EndsWith(".MP3"))
                {

                    WavInfo vWave = new WavInfo();

                    int Size = 0;

                    // SBC unless the MCU format is "Effect", in which case ADPCM is used.
                    string encodeFormat = "SBC";

                    //Encode

                    var task = new Task(() =>
                    {
                        string wavPath = Additem;

                        //convert 为Wav格式
                        if (Additem.ToUpper().EndsWith(".MP3"))
                        {
                            int unPos = Additem.LastIndexOf('.');
                            // For an MP3 the WAV made by preprocessing is what gets read and
                            // encoded.
                            wavPath = Additem.Substring(0, unPos) + ".wav";
                        }

                        if (File.Exists(wavPath))
                        {
                            vWave = vGetInfo.GetWavInfo(wavPath);

                            // The encoder works on the Temp\Voice file named in the header info.
                            string voicePath = GlobalData._ProjectPath + "\\Sound\\Temp\\Voice\\" + vWave.WaveName;

                            if (GlobalData._MCUInfo.Format.Equals("Effect"))
                            {
                                encodeFormat = "ADPCM";
                                Size = DoEncode_Effect(voicePath, encodeFormat);
                            }
                            else
                            {
                                // New clips use bandwidth 14 and bit rate 16000, matching the
                                // index 2 defaults set on the row below.
                                Size = DoEncode_SBC(voicePath, 14,
                                                    16000);
                            }
                        }

                        // WaveName becomes the chosen file's own name, so an MP3 row keeps its
                        // .mp3 name.
                        vWave.WaveName = Additem.Substring(Additem.LastIndexOf("\\") + 1);

                    });

                    task.Start();

                    bool bCompleted = false;

                    try
                    {
                        //超时判断 
                        int nEncodeTimout = 10;
                        IniFiles env_inifile = new IniFiles(AppDomain.CurrentDomain.BaseDirectory + "Sources\\Env.ini");

                        string strEncodeTimout = env_inifile.IniReadvalue("General", "Encode_Timeout").Trim();
                        // An empty or non-numeric value keeps 10 seconds; "30" waits 30 seconds.
                        if (strEncodeTimout.Length > 0 && !int.TryParse(strEncodeTimout, out nEncodeTimout))
                        {
                            nEncodeTimout = 10;
                        }

                        // Wait throws AggregateException when the task faulted; on a timeout it
                        // just returns with IsCompleted false.
                        task.Wait(1000 * nEncodeTimout);
                        bCompleted = task.IsCompleted;
                    }
                    catch (AggregateException e)
                    {
                        // The task may have failed before it named the clip.
                        vWave.WaveName = Additem.Substring(Additem.LastIndexOf("\\") + 1);
                        EncodErrStr += ("\nEncode error for " + vWave.WaveName + " : " + e.Message);
                        EncodErrStr += "\t Sample rate: " + vWave.dwsamplespersec + "Hz";
                    }


                    //编码出错，删除已经复制的文件
                    if (Size == 0 || vWave.wchannels == 2)
                    {
                        GlobalFuntion.DeleteTargetFile(GlobalData._ProjectPath + @"\Sound\Temp\Voice",
                            vWave.WaveName.Substring(0, vWave.WaveName.LastIndexOf('.')));
                    }

                    if (Size == 0)
                    {
                        if (!bCompleted)
                        {
                            EncodErrStr += ("\n" + vWave.WaveName + " Encode Timed out.");
                        }
                        else
                        {
                            EncodErrStr += ("\n" + vWave.WaveName + " Encode fail!!!");
                        }
                    }
                    else if (vWave.wchannels == 2)
                    {
                        string str = (string)Application.Current.Resources["ChannelTip"];
                        EncodErrStr += ("\n" + vWave.WaveName + ":" + str);
                    }
                    else
                    {
                        //增加一个属性节点到MyVoiceEdit
                        //编码成功,添加到列表   
                        lock (GlobalData._MCUInfo) GlobalData._MCUInfo.AlreadyUseRomSize += Size * 2;


                        ObservableCollection<string> t = new ObservableCollection<string>();

                        // Same bandwidth labels as in Read: rate / 2 / 16000 times 10, 12 and 14.
                        double double_tmp = vWave.dwsamplespersec / 2.0 / 16000.0 * 10;
                        string Number = double_tmp.ToString("0.00");

                        t.Add(Number);

                        double_tmp = vWave.dwsamplespersec / 2.0 / 16000.0 * 12;
                        Number = double_tmp.ToString("0.00");

                        t.Add(Number);
                        double_tmp = vWave.dwsamplespersec / 2.0 / 16000.0 * 14;

                        Number = double_tmp.ToString("0.00");
                        t.Add(Number);

                        //建立一个Note对象
                        ObservableCollection<string> FormatOption = new ObservableCollection
                            <string>(GlobalData._MCUInfo.CompressFormatList);

                        VoiceEditModel Note = new VoiceEditModel();
                        Note.CanChangeEncode = true;
                        Note.ShowAddbtn = true;
                        Note.AddbtnLabel = "-";
                        Note.ShowControl = true;

                        // The count includes the "+" row, so it equals the new row's 1-based
                        // position; e.g. 2 clips plus "+" give Order 3 at index 2.
                        Note.Order = MyVoiceEdit.Count;
                        Note.FielName = vWave.WaveName;
                        Note.nChannel = vWave.wchannels;
                        Note.SampleRate = (Int32)vWave.dwsamplespersec;
                        Note.VoiceLength = vWave.duration.ToString("0.00");

                        Note.Foramt = GlobalData._MCUInfo.Format;
                        Note.ForamtOption = FormatOption;
                        Note.ForamtSelectIndex = FormatOption.IndexOf(encodeFormat);

                        Note.CompressOption = GetBitRateCol((int)vWave.dwsamplespersec);
                        Note.CompressSelectIndex = 2;  //default to 320 Bit

                        Note.BnadwidthOption = t;
                        Note.BnadwidthSelectIndex = 2;

                        // CodeSize holds the WAV data bytes; Save writes it halved.
                        Note.CodeSize = (Int32)vWave.datasize;
                        Note.EncodeSize = Size * 2;    //unit : byte


                        // The bound list and global lists are changed on the UI thread. Invoke
                        // waits, so the next row's Order already counts this one.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            GlobalData._VoiceCol.Add(Note.FielName);
                            GlobalData._VoiceLengthCol.Add(Note.VoiceLength);
                            //添加数据到MyVoiceEdit
                            MyVoiceEdit.Insert(nCurrenVoiceCount, Note);
                            nCurrenVoiceCount++;
                        }));

                        SetProgress();
                    }
                }
            }

            if (EncodErrStr.Length > 0)
            {
                // One box lists every failure from this batch.
                MessageBox.Show(EncodErrStr);
            }

            EnableDataGrid = true;

            _event.Publish(new EnableWinodwMessage() { bEnable = EnableDataGrid }, action => Execute.OnUIThreadAsync(action));
            // UpdateSentenceCol is sent once, after all files, even when none were added.
            _event.Publish(new MyActionMessage() { sAction = "UpdateSentenceCol", sMessage = "0" }, action => Execute.OnUIThread(action));

        }
        #endregion

        #region 播放完成，动态复位状态
        /// <summary>
        /// Closes the player and clears Play only when exactly one row is marked; with none or
        /// several marked, the flags stay as they are.
        /// </summary>
        private void player_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElementObject.Close();

            IEnumerable<VoiceEditModel> tempsCols = MyVoiceEdit.Where(p => p.Play == true);

            if (tempsCols.Count() == 1)
            {
                foreach (VoiceEditModel tmp in tempsCols)
                {
                    tmp.Play = false;
                    break;
                }

            }

        }

        #endregion

        #region Getter Setter

        public ObservableCollection<VoiceEditModel> MyVoiceEdit
        {
            get
            {
                return _MyVoiceEdit;
            }

            set
            {
                _MyVoiceEdit = value;


                NotifyOfPropertyChange(() => MyVoiceEdit);

            }
        }


        /// <summary>
        /// Same reset as player_MediaEnded, callable from outside the class.
        /// </summary>
        public void StopPlay()
        {
            MediaElementObject.Close();

            IEnumerable<VoiceEditModel> tempsCols = MyVoiceEdit.Where(p => p.Play == true);
            if (tempsCols.Count() == 1)
            {
                foreach (VoiceEditModel tmp in tempsCols)
                {
                    tmp.Play = false;
                    break;
                }
            }
        }

        public MediaElement MediaElementObject
        {
            get
            {
                return _mediaElementObject;
            }
            set
            {
                _mediaElementObject = value;

                NotifyOfPropertyChange(() => MediaElementObject);
            }
        }


        private bool _EnableDataGrid;  //use to disable datagrid in encode procee
        public bool EnableDataGrid
        {
            get
            {
                return _EnableDataGrid;
            }
            set
            {
                _EnableDataGrid = value;
                NotifyOfPropertyChange(() => EnableDataGrid);
            }
        }


        private ProgressData _MyProgressData;

        public ProgressData MyProgressData
        {
            get { return _MyProgressData; }
            set { _MyProgressData = value;
            NotifyOfPropertyChange(() => MyProgressData);
            }
        }
        #endregion

        #region  页面设置

        #region 设置进度条

        /// <summary>
        /// Shows ROM use against FlashRom in K. The byte total is divided by 1024, then the K value
        /// and the percent are each rounded up. For example, 11264 bytes of a 64 K ROM show
        /// "11K/64K" and 18%, since 17.19 rounds up. Above FlashRom the percent text gets a
        /// trailing ';', the warning flag is set and the bar turns red.
        /// </summary>
        public void SetProgress()
        {
            double used = GlobalData._MCUInfo.AlreadyUseRomSize / 1024;

            used = RoundUp(used, 0);


            double persentF = used / GlobalData._MCUInfo.FlashRom * 100;
            persentF = RoundUp(persentF, 0);


            string Content;
            int nRomSize = (int)used;
            Content = nRomSize.ToString() + "K" + "/" + GlobalData._MCUInfo.FlashRom.ToString() + "K";
            MyProgressData.Tip = Content;

            MyProgressData.Persent = (int)persentF;
            MyProgressData.PersenText = persentF.ToString() + "%";

            if (used > GlobalData._MCUInfo.FlashRom)
            {
                MyProgressData.ShowWarnning = true;
                MyProgressData.PersenText = persentF.ToString() + "%;";

                MyProgressData.ForegroundBrush = Brushes.Red;
            }
            else
            {
                MyProgressData.ShowWarnning = false;
                MyProgressData.ForegroundBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// Rounds a positive value up to a multiple of 10^iPlaces, e.g. RoundUp(2.3, 0) = 3.
        /// Negative values are cut toward zero.
        /// </summary>
        private double RoundUp(double r, int iPlaces)
        {
            double pot = Math.Pow(10, iPlaces);

            r /= pot;

            int i = (int)r;

            // Adds one step only when a fraction remains, so 2.0 stays 2 while 2.3 becomes 3.
            r = (i + (r - i > 0 ? 1 : 0)) * pot;

            return r;
        }

        #endregion



        #endregion

        /// <summary>
        /// Runs Tools\HT_&lt;format&gt;_Encode.exe on a WAV and turns its .cod output into
        /// &lt;name&gt;.bin. The first 16 bytes and the last 4 are dropped, the rest is copied, and
        /// the .cod is deleted. For PCM12 the output is looked for as &lt;name&gt;_pcm12.cod.
        /// Returns the .bin size in 16-bit words, or 0 if the tool, the WAV or the .cod is missing.
        /// </summary>
        private static int DoEncode_Effect(string stWavePath, string format)
        {
            int size = 0;//存储结果大小

            if (string.IsNullOrEmpty(format))
                return size;

            string ExePath = string.Format(@"{0}Tools\HT_{1}_Encode.exe", AppDomain.CurrentDomain.BaseDirectory, format);

            if (File.Exists(ExePath) &&
                !string.IsNullOrEmpty(stWavePath) &&
                stWavePath.ToLower().EndsWith(".wav") &&
                File.Exists(stWavePath))
            {
                Tool.RunExe(ExePath, string.Format("\"{0}\"", stWavePath), "");

                string temp = stWavePath.Substring(0, stWavePath.LastIndexOf('.'));

                string codFile = string.Format("{0}{1}.cod", temp, format == "PCM12" ? "_pcm12" : "");

                if (File.Exists(codFile))
                {
                    using (FileStream reader = File.OpenRead(codFile))
                    {
                        // For example, a 1020-byte .cod keeps 1000 bytes and returns 500 words.
                        long codSize = reader.Length - 16 - 4;
                        reader.Seek(16, SeekOrigin.Begin);

                        using (FileStream fs = File.Open(temp + ".bin", FileMode.Create))
                        {

                            //读取除最后4字节以外的数据
                            byte[] buffer = new byte[codSize];
                            long nsize = codSize;

                            while (nsize > 0)
                            {
                                int count = reader.Read(buffer, 0, (int)codSize);
                                if (count <= 0)
                                    break;
                                fs.Write(buffer, 0, count);
                                nsize -= count;
                            }

                            size = (int)codSize / 2;
                            // An odd byte count is only logged; the halved count is still
                            // returned.
                            if (codSize % 2 != 0)
                                Console.WriteLine("error : bin size = " + codSize);
                        }
                    }

                    File.Delete(codFile);
                }
            }

            return size;
        }

        private static int DoEncode_ADPCM(string stWavePath)
        {
            int size = 0;//存储结果大小

            string ExePath = AppDomain.CurrentDomain.BaseDirectory + @"Tools\HT_ADPCM_Encode.exe";
            if (!string.IsNullOrEmpty(stWavePath) && stWavePath.ToLower().EndsWith(".wav") && File.Exists(stWavePath))
            {
                Tool.RunExe(ExePath, string.Format("\"{0}\"", stWavePath), "");

                string temp = stWavePath.Substring(0, stWavePath.LastIndexOf('.'));

                string codFile = temp + ".cod";

                if (File.Exists(codFile))
                {
                    using (FileStream reader = File.OpenRead(codFile))
                    {
                        long codSize = reader.Length - 16 - 4;
                        reader.Seek(16, SeekOrigin.Begin);

                        using (FileStream fs = File.Open(temp + ".bin", FileMode.Create))
                        {

                            //读取除最后4字节以外的数据
                            byte[] buffer = new byte[codSize];
                            long nsize = codSize;

                            while (nsize > 0)
                            {
                                int count = reader.Read(buffer, 0, (int)codSize);
                                if (count <= 0)
                                    break;
                                fs.Write(buffer, 0, count);
                                nsize -= count;
                            }

                            size = (int)codSize / 2;
                            if (codSize % 2 != 0)
                                Console.WriteLine("error : bin size = " + codSize);
                        }
                    }

                    File.Delete(codFile);
                }
            }

            return size;
        }


        /// <summary>
        /// Encodes a WAV with Tools\encode.exe in mode 0. The samples are first extracted to
        /// &lt;name&gt;.pcm and moved to temp.pcm. Returns the .bin size in 16-bit words. It
        /// returns 0 if the bandwidth is not 10, 12 or 14, the bit rate is not a multiple of 800
        /// from 8000 to 48000, PCM extraction fails, or no output appears.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static int DoEncode_SBC(string stWavePath, int nBandwidth, int nBitRate)
        {
            int size = 0;//存储结果大小

            List<int> BandwithList = new List<int> { 10, 12, 14 };

            // For example, 16000 passes (20 × 800) and 16400 fails.
            if (BandwithList.IndexOf(nBandwidth) >= 0 &&
                    nBitRate >= 8000 &&
                    nBitRate <= 48000 &&
                    nBitRate % 800 == 0 &&
                    ConvertWavToPCM(stWavePath))
            {
                string resaveaudioFile = stWavePath.Substring(0, stWavePath.LastIndexOf('.')) + ".pcm";

                if (File.Exists(resaveaudioFile))
                {
                    string encodedFile = stWavePath.Substring(0, stWavePath.LastIndexOf('.')) + ".bin";

                    string fileFolderPath = stWavePath.Substring(0, stWavePath.LastIndexOf("\\") + 1);

                    // encode.exe runs on the fixed names temp.pcm and temp.bin in the clip's
                    // folder, so encodes run one at a time (the method is synchronized). Its
                    // result is then renamed to <name>.bin.
                    string tempFile = fileFolderPath + "temp.pcm";

                    string encodetempFile = fileFolderPath + "temp.bin";

                    // A temp.pcm left from an earlier run is removed so the Move can succeed.
                    if (File.Exists(tempFile))
                        File.Delete(tempFile);

                    File.Move(resaveaudioFile, tempFile);

                    string ExePath = AppDomain.CurrentDomain.BaseDirectory + @"Tools\encode.exe";

                    //根据选择的算法和比特数对每个文件进行编码
                    Tool.RunExe(ExePath, string.Format("0 \"{0}\" \"{1}\" {2} {3}", tempFile, encodetempFile,
                        nBandwidth, nBitRate), "");


                    if (File.Exists(encodetempFile))
                    {
                        // An older <name>.bin is replaced, since File.Move does not overwrite.
                        if (File.Exists(encodedFile))
                            File.Delete(encodedFile);

                        File.Move(encodetempFile, encodedFile);

                        // For example, a 32000-byte .bin returns 16000 words.
                        size = (int)(new System.IO.FileInfo(encodedFile).Length / 2);
                    }

                    // temp.pcm is removed whether or not the encoder produced output.
                    File.Delete(tempFile);
                }
            }

            return size;
        }
    }



}
