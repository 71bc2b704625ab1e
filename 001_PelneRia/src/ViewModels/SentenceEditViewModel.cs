/*
 * Edits a list of named sentences, each an ordered list of steps that either play a voice from the
 * shared voice list or stay silent for some milliseconds, and keeps a length in seconds for each
 * sentence. Both the sentence list and every step list end with a "+" row that carries the add
 * button and no data. Rows are numbered by a 1-based Order that button tags pass back, so inserts
 * and deletes renumber the rows after them. Aggregator messages load from and save to the
 * project's Sound\Setting.ini, and saving also writes Encode\sentence_index.c as two C arrays of
 * packed 16-bit words. Button handlers switch a mode that decides each row's label and what a
 * click does, and playback walks the selected sentence's steps through one MediaElement, chained
 * by MediaEnded and by delayed tasks for silent steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Caliburn.Micro;
using PelneRia.Models;
using PelneRia.Services;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace PelneRia.ViewModels
{
    /// <summary>
    /// Exported to MEF under its own type, and handles the two message types it receives through
    /// the aggregator it subscribes to in the constructor.
    /// </summary>
    [Export(typeof(SentenceEditViewModel))]
    public class SentenceEditViewModel : PropertyChangedBase,
        IHandle<UpdateDataMessage>,
        IHandle<MyActionMessage>
    {
        //copy,modify
        public Sentence SentenceOriginal;
        /// <summary>
        /// Mode of the sentence row buttons: Add by default, or Copy, Modify or Insert after a
        /// function button, with a second press of the same function returning to Add. It decides
        /// what AddFuntion does with a row click and which labels a language switch restores.
        /// </summary>
        BtnAction _SentenceAction;
        //copy,modify
        BtnAction _SentenceParamAction;
        /// <summary>
        /// Used both to receive the Save, Open and voice messages and to publish DeleteVoice after
        /// a voice is removed.
        /// </summary>
        readonly IEventAggregator _event;
        /// <summary>
        /// Used here to open the search window.
        /// </summary>
        readonly IWindowManager _windowManager;
        /// <summary>
        /// One player serves all playback; Play_Sentence closes it and sets a new Source for each
        /// voice step.
        /// </summary>
        MediaElement _mediaElementObject;
        public MediaElement MediaElementObject
        {
            get { return _mediaElementObject; }
            set
            {
                _mediaElementObject = value;
                NotifyOfPropertyChange(() => MediaElementObject);
            }
        }

        /// <summary>
        /// Name of the selected sentence; it also follows any SentenceName change reported by a
        /// sentence row.
        /// </summary>
        string _CurrentSelectSentence;
        public string CurrentSelectSentence
        {
            get { return _CurrentSelectSentence; }
            set
            {
                _CurrentSelectSentence = value;
                NotifyOfPropertyChange(() => CurrentSelectSentence);
            }
        }

        /// <summary>
        /// Steps of the selected sentence including its trailing "+" row. Playback, the step
        /// buttons and the length calculation all work on this list, and it is null while nothing
        /// is selected.
        /// </summary>
        ObservableCollection<SentenceParam> _CurrentSentenceParamCol;
        public ObservableCollection<SentenceParam> CurrentSentenceParamCol
        {
            get { return _CurrentSentenceParamCol; }
            set {
                _CurrentSentenceParamCol = value; 
                NotifyOfPropertyChange(() => CurrentSentenceParamCol); 
            }
        }

        int _SentenceSelectIndex;
        public int SentenceSelectIndex
        {
            get { return _SentenceSelectIndex; }
            set
            {
                _SentenceSelectIndex = value;
                if (_SentenceSelectIndex == -1)
                {
                    CurrentSelectSentence = "";
                    CurrentSentenceParamCol = null;
                }
                else
                {                    
                    if (SentenceCol != null)
                    {
                        // The bound leaves out the last row, the "+" row: with three sentences
                        // Count is 4, so only indices 0 to 2 change the shown name and steps, and
                        // selecting index 3 keeps the previous sentence on display. An index past
                        // the end is passed over the same way.
                        if (_SentenceSelectIndex < SentenceCol.Count - 1 && _SentenceSelectIndex >=0)
                        {
                            CurrentSelectSentence = SentenceCol[_SentenceSelectIndex].SentenceName;
                            // A row without step data leaves the previous step list shown.
                            if (SentenceCol[_SentenceSelectIndex].SentenceData != null)
                            {
                                CurrentSentenceParamCol = SentenceCol[_SentenceSelectIndex].SentenceData;
                            }
                        }                        
                    }                    
                }

                NotifyOfPropertyChange(() => SentenceSelectIndex);
            }    
        }
        /// <summary>
        /// Sentences in display order with SentenceOriginal, the "+" row, at the end; the inserts
        /// in this class all place new rows before it. Init and Read rebuild it in place, so the
        /// CollectionChanged subscription made in the constructor stays on the same instance.
        /// </summary>
        ObservableCollection<Sentence> _SentenceCol;
        public ObservableCollection<Sentence> SentenceCol
        {
            get { return _SentenceCol; }
            set
            {
                _SentenceCol = value;
                NotifyOfPropertyChange(() => SentenceCol);
            }
        }
        [ImportingConstructor]
        public SentenceEditViewModel(IWindowManager windowManager)        
        {            
            this._windowManager = windowManager;
            //get the single instance of IEventAggregator created by our boostrapper
            this._event = IoC.Get<IEventAggregator>();
            // Subscribing registers both IHandle implementations below for messages published on
            // this aggregator.
            this._event.Subscribe(this);
            
            //set start sentence          
            this.SentenceOriginal = new Sentence() { ShowAddbtn = true, AddbtnLabel = "+", ShowControl = false,SentenceName=""};
            //initial sentence col    
            _SentenceCol = new ObservableCollection<Sentence>();            
            // Attached before Init adds the "+" row, so that row's property changes also reach
            // SentencePropertyChanged.
            _SentenceCol.CollectionChanged += SentenceSub_CollectionChanged;
            _SentenceAction = BtnAction.Add;
            _SentenceParamAction = BtnAction.Add;
            _mediaElementObject = new MediaElement();
            _mediaElementObject.MediaEnded += new RoutedEventHandler(player_MediaEnded);
            // Manual behavior makes the media start only on the explicit Play calls in
            // Play_Sentence.
            _mediaElementObject.LoadedBehavior = MediaState.Manual;
            // Puts SentenceOriginal, the "+" row with no step data, into the list and clears the
            // selection.
            Init();
        }
        /// <summary>
        /// Resets the list to the "+" row alone and both modes to Add; setting the index to -1
        /// clears the shown name and steps.
        /// </summary>
        public void Init()
        {            
            SentenceCol.Clear();
            SentenceCol.Add(SentenceOriginal);
            SentenceSelectIndex = -1;           
            _SentenceAction = BtnAction.Add;
            _SentenceParamAction = BtnAction.Add;
        }
        /// <summary>
        /// Writes the sentences to the Sentence section of Setting.ini and encodes them into
        /// Encode\sentence_index.c, overwriting that file. With no voices loaded it only deletes
        /// the C file and returns before the ini is written.
        /// </summary>
        void Save()
        {
            if (GlobalData._VoiceCol.Count == 0)
            {
                File.Delete(GlobalData._ProjectPath + @"\Encode\sentence_index.c");
                return;
            }
            // nSentenceOffset gets one start position per sentence inside nSentenceContent, which
            // holds each sentence's step words followed by a 0 terminator.
            List<int> nSentenceOffset = new List<int>();
            List<int> nSentenceContent = new List<int>();
            int tempData = 0;
            // Running start position of the next sentence in the content array.
            int nBaseActionIndex = 0;
            //sentence index = array index + 1   
            string sSentenceitem = "Sentence";
            IniFiles iniSetting = new IniFiles(GlobalData._ProjectPath + @"\Sound\Setting.ini");
            // The "+" row is not saved, so Number is one less than the row count.
            int nCount = SentenceCol.Count-1;
            iniSetting.IniWritevalue(sSentenceitem, "Number", nCount.ToString());
            int nIndex = 1;
            
            foreach (Sentence item in SentenceCol)
            {
                // Stops at the "+" row, the last item.
                if (nIndex > nCount)
                {
                    break;
                }
                //record first content postion in array to header index
                if (nIndex == 1)
                {                    
                    // Offsets add up each sentence's steps plus its terminator: sentences with 2,
                    // 0 and 1 steps get offsets 0, 3 and 4, and content a, b, 0, 0, c, 0.
                    nSentenceOffset.Add(0);
                }
                else if(nIndex<=nCount)
                {                   
                    nSentenceOffset.Add(nBaseActionIndex);
                }                             

                // Keys take the form Sentence<n>_Name, Sentence<n>_Action_Number and
                // Sentence<n>_Action_<k>, with n and k counting from 1.
                string sHeadItem = sSentenceitem + nIndex.ToString() + "_";
                iniSetting.IniWritevalue(sSentenceitem, sHeadItem + "Name", item.SentenceName);
                int nActionCount = 0;
                if (item.SentenceData == null)
                {
                    nActionCount = 0;
                }
                else
                {
                    // The trailing "+" row of each step list is not an action.
                    nActionCount = item.SentenceData.Count - 1;
                }
                //plus sentece title
                nBaseActionIndex += nActionCount + 1;
                iniSetting.IniWritevalue(sSentenceitem, sHeadItem + "Action_Number", nActionCount.ToString());
                if (nActionCount == 0)
                {   
                    // A sentence without steps gets only the 0 terminator that its offset counts.
                    nSentenceContent.Add(0);
                    nIndex++;
                }
                else
                {
                    int nActionIndex = 1;
                    foreach (SentenceParam step in item.SentenceData)
                    {
                        //生成sentence content 壓縮過
                        tempData = 0;
                        // This relies on the "+" row being last: reaching step number nActionCount
                        // + 1 means the real steps are done, so the terminator is written there.
                        if (nActionIndex > nActionCount)
                        {
                            //last one is '+'
                            nSentenceContent.Add(0);
                            break;
                        }
                        string sContent = "";
                        // Each step becomes one 16-bit word. A voice step sets bit 15 and keeps
                        // its voice index in the low 15 bits, so index 3 gives 0x8003; a mute step
                        // stores its milliseconds in the low 15 bits, so 500 gives 0x01F4 with bit
                        // 15 clear.
                        switch (step.ControlStyle)
                        {
                            case EmunControl.Combo:
                                // The ini records the voice name taken from the step's own list,
                                // while the C file records the index.
                                sContent = "Play_Voice," + step.VoiceCol[step.VoiceSelectIndex];
                                tempData |= 1 << 15;
                                tempData |= step.VoiceSelectIndex & 0x7FFF;
                                break;
                            case EmunControl.Spin:
                                sContent = "Mute," + step.MuteTime.ToString();
                                tempData |= step.MuteTime & 0x7FFF;
                                break;
                        }
                        nSentenceContent.Add(tempData);
                        iniSetting.IniWritevalue(sSentenceitem, string.Format("{0}Action_{1}",sHeadItem, nActionIndex), sContent);
                        nActionIndex++;
                    }
                    nIndex++;

                }
            }
            // Both arrays are printed as C initializers with eight four-digit hex values per line.
            // Full lines end with a comma unless one is the final line, and a shorter last line
            // holds the rest: 10 offsets print as a line of eight with a comma, then a line of
            // two.
            StringBuilder sb = new StringBuilder();
            string sTemp = "";
            int nLoop = nSentenceOffset.Count / 8;
            int mod = nSentenceOffset.Count % 8;
            //unsigned const short	c_sentence_offset[]={
            //c_sentence_offset[x]=0x...,0x...
            //0x...,0x...};
            if (nSentenceOffset.Count == 0)
            {
                // With voices but no sentences the offset array is written unsized with a single
                // 0, so the file still declares both arrays.
                sTemp = "unsigned const short\tc_sentence_offset[]=";
                sb.Append(sTemp + "\r\n");
                sTemp = "{";
                sb.Append(sTemp + "\r\n");
                sTemp = "    0";
                sb.Append(sTemp + "\r\n");
            }
            else
            {
                // The offset array states its length; the content array below is left unsized.
                sTemp = string.Format("unsigned const short\tc_sentence_offset[{0}]=", nSentenceOffset.Count);
                sb.Append(sTemp + "\r\n");
                sTemp = "{";
                sb.Append(sTemp + "\r\n");
                for (int i = 0; i < nLoop; i++)
                {
                    int index = i * 8;
                    sTemp = string.Format("    0x{0},0x{1},0x{2},0x{3},0x{4},0x{5},0x{6},0x{7}", nSentenceOffset[index].ToString("X4"), nSentenceOffset[index + 1].ToString("X4"), nSentenceOffset[index + 2].ToString("X4"), nSentenceOffset[index + 3].ToString("X4"), nSentenceOffset[index + 4].ToString("X4"), nSentenceOffset[index + 5].ToString("X4"), nSentenceOffset[index + 6].ToString("X4"), nSentenceOffset[index + 7].ToString("X4"));
                    //複用count數據(除了數據那行其他數據都一樣，滿了要加"," 不滿不加"," 空的不加"," )
                    if (i == nLoop - 1 && mod == 0)
                    {
                        sb.Append(sTemp + "\r\n");
                    }
                    else
                    {
                        sb.Append(sTemp + ",\r\n");
                    }
                }
                if (mod != 0)
                {
                    // The remainder line writes its first value without a comma and puts one
                    // before each further value.
                    sTemp = "    0x" + nSentenceOffset[(nLoop * 8)].ToString("X4");
                    sb.Append(sTemp);
                    sTemp = "";
                    for (int i = 1; i < mod; i++)
                    {
                        sTemp += string.Format(",0x{0}", nSentenceOffset[(nLoop * 8) + i].ToString("X4"));
                    }
                    sb.Append(sTemp + "\r\n");
                }
            }
            sTemp = "};";
            sb.Append(sTemp + "\r\n");

            // Content is empty only when no sentence was saved, since each saved sentence adds at
            // least its terminator.
            nLoop = nSentenceContent.Count / 8;
            mod = nSentenceContent.Count % 8;
            sTemp = "unsigned const short\tc_sentence_content[]=";
            sb.Append(sTemp + "\r\n");
            sTemp = "{";
            sb.Append(sTemp + "\r\n");
            if (nSentenceContent.Count == 0)
            {
                sTemp = "    0";
                sb.Append(sTemp + "\r\n");
            }
            else
            {
                for (int i = 0; i < nLoop; i++)
                {
                    int index = i * 8;
                    sTemp = string.Format("    0x{0},0x{1},0x{2},0x{3},0x{4},0x{5},0x{6},0x{7}", nSentenceContent[index].ToString("X4"), nSentenceContent[index + 1].ToString("X4"), nSentenceContent[index + 2].ToString("X4"), nSentenceContent[index + 3].ToString("X4"), nSentenceContent[index + 4].ToString("X4"), nSentenceContent[index + 5].ToString("X4"), nSentenceContent[index + 6].ToString("X4"), nSentenceContent[index + 7].ToString("X4"));
                    //複用count數據(除了數據那行其他數據都一樣，滿了要加"," 不滿不加"," 空的不加"," )
                    if (i == nLoop - 1 && mod == 0)
                    {
                        sb.Append(sTemp + "\r\n");
                    }
                    else
                    {
                        sb.Append(sTemp + ",\r\n");
                    }
                }
                if (mod != 0)
                {
                    sTemp = "    0x" + nSentenceContent[(nLoop * 8)].ToString("X4");
                    sb.Append(sTemp);
                    sTemp = "";
                    for (int i = 1; i < mod; i++)
                    {
                        sTemp += string.Format(",0x{0}", nSentenceContent[(nLoop * 8) + i].ToString("X4"));
                    }
                    sb.Append(sTemp + "\r\n");
                }
            }
            sTemp = "};";
            sb.Append(sTemp + "\r\n");

            string outputFile = GlobalData._ProjectPath + @"\Encode\sentence_index.c";
            // Encoding.Default writes with the system's ANSI code page, and false makes the writer
            // overwrite an existing file.
            StreamWriter file = new StreamWriter(outputFile, false, System.Text.Encoding.Default);
            file.Write(sb.ToString());
            file.Close();
        }

        /// <summary>
        /// Rebuilds the list from the Sentence section of Setting.ini: each sentence gets a step
        /// list that starts with its "+" row, saved voice and mute steps are inserted before that
        /// row, and the sentence length is summed as the steps are read.
        /// </summary>
        void Read()
        {
            IniFiles iniSetting = new IniFiles(GlobalData._ProjectPath + @"\Sound\Setting.ini");           
            SentenceCol.Clear();
            // The "+" row goes in first; each sentence is then inserted at i - 1, just before it.
            SentenceCol.Add(SentenceOriginal);
            string sSentenceitem = "Sentence";
            string keyItem = "Number";
            string sSentence_len = iniSetting.IniReadvalue(sSentenceitem, keyItem);
            int nSentence_len = GlobalFuntion.String2Int(sSentence_len);
            for (int i = 1; i <= nSentence_len; i++)
            {
                keyItem = sSentenceitem + i.ToString() + "_";
                string sContent = iniSetting.IniReadvalue(sSentenceitem, keyItem + "Name");
                int nAction_Number = GlobalFuntion.String2Int(iniSetting.IniReadvalue(sSentenceitem, keyItem + "Action_Number"));
                ObservableCollection<SentenceParam> SentenceParam_col = new ObservableCollection<SentenceParam>();
                // Subscribing before any step is added lets every inserted step report changes to
                // SentenceParamPropertyChanged, while the properties set before insertion trigger
                // no recalculation.
                SentenceParam_col.CollectionChanged += SentenceParamSub_CollectionChanged;
                SentenceParam_col.Add(new SentenceParam() { ShowAddbtn = true, AddbtnLabel = "+", ShowControl = false, ControlStyle = EmunControl.Edit });
                double nLength = 0;
                if (nAction_Number != 0)
                {
                    for (int j = 1; j <= nAction_Number; j++)
                    {
                        string sAction = iniSetting.IniReadvalue(sSentenceitem, string.Format("{0}Action_{1}", keyItem, j));
                        string[] sArray = sAction.Split(',');
                        // An action that does not split into exactly two parts is dropped, so a
                        // voice name containing a comma is not restored. Order is the step's
                        // 1-based place among the steps kept.
                        if(sArray.Count() == 2)
                        {
                        // Each step gets its own copy of the current voice list for its combo box.
                        SentenceParam sentenceparam_item = new SentenceParam() { ShowAddbtn = true, AddbtnLabel = "-", ShowControl = true, Order = SentenceParam_col.Count, VoiceCol = CopyVoiceCol(), MuteTime = 500 };
                        if (sArray[0] == "Mute")
                        {
                            sentenceparam_item.ActionSelectIndex = 1;
                            sentenceparam_item.ControlStyle = EmunControl.Spin;
                            //set muteVal needs behind ControlStyle,because if ControlStyle is changed,spin control's MuteTime will be changed default value 500
                            sentenceparam_item.MuteTime = GlobalFuntion.String2Int(sArray[1]);
                            // Mute time is in milliseconds and the length in seconds, so 500 adds
                            // 0.5.
                            nLength += (((double)sentenceparam_item.MuteTime) / 1000);
                        }
                        else
                        {
                             sentenceparam_item.ControlStyle = EmunControl.Combo;
                             sentenceparam_item.ActionSelectIndex = 0;
                             // The voice is matched by name in the current voice list, so its
                             // index follows that list's present order rather than the saved one.
                             // A voice no longer in the list drops the step.
                             sentenceparam_item.VoiceSelectIndex = sentenceparam_item.VoiceCol.IndexOf(sArray[1]);
                             if (sentenceparam_item.VoiceSelectIndex < 0)
                                 continue;
                             // _VoiceLengthCol runs parallel to _VoiceCol, so the same index gives
                             // this voice's length.
                             nLength += Convert.ToDouble(GlobalData._VoiceLengthCol[sentenceparam_item.VoiceSelectIndex]);
                        }
                       
                        // Inserting before the "+" row, which was added first, keeps it at the end.
                        SentenceParam_col.Insert(SentenceParam_col.Count - 1, sentenceparam_item);
                     }
                }
                }
                // Loaded sentences get a "-" button and editing turned off, are numbered by their
                // 1-based position, and keep their length as text with three decimals.
                Sentence sentence_item = new Sentence() { ShowAddbtn = true, bEnableEdit = false, ShowControl = true, AddbtnLabel = "-", Order = i, SentenceName = sContent, SentenceData = SentenceParam_col, SentenceLength = nLength.ToString("0.000") };
                SentenceCol.Insert(i - 1, sentence_item);
            }
            // Selects the last loaded sentence; with none loaded the value is -1 and the selection
            // is cleared.
            SentenceSelectIndex = nSentence_len - 1;
        }
        /// <summary>
        /// Returns a new collection holding the current voice names, so later changes to
        /// GlobalData._VoiceCol do not reach the steps that hold it.
        /// </summary>
        ObservableCollection<string> CopyVoiceCol()
        {
            ObservableCollection<string> copyData = new ObservableCollection<string>();
            foreach (string sValue in GlobalData._VoiceCol)
            {
                copyData.Add(sValue);
            }
            return copyData;
        }
        #region "IHandle"
        /// <summary>
        /// Only the strings Save and Open are acted on; any other text is ignored.
        /// </summary>
        public void Handle(UpdateDataMessage message)
        {
            switch (message.Str)
            {
                case "Save":
                    Save();
                    break;
                case "Open":
                    Read();
                    break;
            }

        }
        public void Handle(MyActionMessage message)
        {            
            switch (message.sAction)
            {
                case "CheckVoice":{
                        //check data,no delete
                        //voice col's index is combobox index's root                        
                        int nIndex = GlobalData._VoiceCol.IndexOf(message.sMessage);
                        int nFirstCount = 0;
                        // Scans up to the first sentence without step data, the trailing "+" row,
                        // and stops at the first sentence with a voice step on this index.
                        foreach (Sentence item in SentenceCol)
                        {
                            if (item.SentenceData == null)
                            {
                                break;
                            }
                            nFirstCount = item.SentenceData.Count(p => p.ControlStyle == EmunControl.Combo && p.VoiceSelectIndex == nIndex);
                            if (nFirstCount != 0)
                            {
                                break;
                            }
                        }
                        if (nFirstCount != 0)
                        {                            
                            // Cancel leaves the voice list and every step untouched.
                            if (System.Windows.Forms.MessageBox.Show(
                                    string.Format("{0}-該歌曲已用於Sentence,是否繼續移除?", message.sMessage),
                                    "Warning",
                                    System.Windows.Forms.MessageBoxButtons.OKCancel) != System.Windows.Forms.DialogResult.OK)
                            {
                                return;
                            }
                        }
                        //if voicecol remove,needs to unlink sentencedata's voice index>=removed index, minus one
                        //remove            
                        int nRemoveIndex = GlobalData._VoiceCol.IndexOf(message.sMessage);
                        // The length entry is removed at the same position as the name, keeping
                        // the two lists aligned.
                        GlobalData._VoiceLengthCol.RemoveAt(nRemoveIndex);
                        GlobalData._VoiceCol.Remove(message.sMessage);                        
                        // Every step receives this one shared snapshot of the shortened list.
                        ObservableCollection<string> copyData = CopyVoiceCol();
                        foreach (Sentence item in SentenceCol)
                        {

                            if (item.SentenceData == null)
                            {
                                break;
                            }
                            foreach (SentenceParam step in item.SentenceData)
                            {
                                int nVoiceSelectIndex=0;
                                // Steps after the removed voice move down by one, and a step that
                                // used the removed voice keeps its index, or takes the new last
                                // voice when the last one was removed. Mute steps are adjusted
                                // too, since the check looks only at the index.
                                if (step.VoiceSelectIndex > nRemoveIndex)
                                {
                                    // With voices A, B, C and B removed at index 1, a step on C
                                    // moves from 2 to 1, a step on A stays at 0, and a step on B
                                    // keeps 1, which now names C.
                                    nVoiceSelectIndex = step.VoiceSelectIndex - 1;
                                }
                                else
                                {
                                    nVoiceSelectIndex = Math.Min(step.VoiceSelectIndex, copyData.Count - 1);
                                }
                                // VoiceCol is replaced before the index is set, so the index
                                // refers to the new list.
                                step.VoiceCol = copyData;
                                step.VoiceSelectIndex = nVoiceSelectIndex;
                            }
        
                        }
                        // DeleteVoice is then published for other handlers, run on the UI thread.
                        _event.Publish(new MyActionMessage() { sAction="DeleteVoice", sMessage=message.sMessage }, action => Execute.OnUIThread(action));                            
                    }
                    break;
                case "SelcetLanguage":
                    {
                        // After a language switch the labels are read again for the current mode:
                        // in Add mode rows show "-" and the last row "+", in other modes the
                        // mode's label and Finish.
                        string sFirstLabel = "-", sLastLabel = "+";
                        switch (_SentenceAction)
                        {
                            case BtnAction.Copy:
                                sFirstLabel = (string)System.Windows.Application.Current.Resources["Copy"];
                                sLastLabel = (string)System.Windows.Application.Current.Resources["Finish"];
                                break;
                            case BtnAction.Insert:
                                sFirstLabel = (string)System.Windows.Application.Current.Resources["Insert"];
                                sLastLabel = (string)System.Windows.Application.Current.Resources["Finish"];
                                break;
                            case BtnAction.Modify:
                                sFirstLabel = (string)System.Windows.Application.Current.Resources["Modify"];
                                sLastLabel = (string)System.Windows.Application.Current.Resources["Finish"];
                                break;
                        }
                        int nIndex = 0;
                        foreach (Sentence item in SentenceCol)
                        {
                            if (nIndex == SentenceCol.Count - 1)
                            {                
                                item.AddbtnLabel = sLastLabel;
                            }
                            else
                            {                    
                                item.AddbtnLabel = sFirstLabel;
                            }
                            nIndex++;
                        }

                        // The step list is relabelled only while its insert mode is on.
                        if (_SentenceParamAction == BtnAction.Modify)
                        {
                            sFirstLabel = (string)System.Windows.Application.Current.Resources["Insert"];
                            sLastLabel = (string)System.Windows.Application.Current.Resources["Finish"];
                            FunctionInsert(sFirstLabel, sLastLabel);
                        }
                    }
                    break;
                case "UpdateSentenceCol":
                    {                        
                        // Hands every step a fresh shared copy of the voice list while keeping
                        // their indices.
                        UpdateSentenceCol();
                    }                    
                    break;
            }
        }

        /// <summary>
        /// Stops at the first sentence without step data, the trailing "+" row.
        /// </summary>
        void UpdateSentenceCol()
        {
            ObservableCollection<string> copyData = CopyVoiceCol();
            foreach (Sentence item in SentenceCol)
            {
                if (item.SentenceData == null)
                {
                    break;
                }
                foreach (SentenceParam step in item.SentenceData)
                {
                    step.VoiceCol = copyData;
                }
            }
        }
        #endregion

        /// <summary>
        /// Grid captured from its Loaded event; scrolling is skipped until it is set.
        /// </summary>
        DataGrid datagrid { get; set; }
        public void DataGridLoad(object sender, RoutedEventArgs e)
        {
            datagrid = sender as DataGrid;
        }
        void UpdateScrollBarPostion()
        {
            if (datagrid == null) { return; }

            //get scrollviewer
            DataGridAutomationPeer scrollPeer = new DataGridAutomationPeer(datagrid);
            // The grid's ScrollViewer is reached through its UI Automation scroll pattern.
            ScrollViewerAutomationPeer scrollInterface = scrollPeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            ScrollViewer scrollviewer = scrollInterface.Owner as ScrollViewer;
            // Passes the last item's index as the vertical offset, after a sentence has been
            // appended.
            scrollviewer.ScrollToVerticalOffset(datagrid.Items.Count - 1);
        }
        /// <summary>
        /// The button's Tag picks the action: 0 copy, 1 modify, 2 insert, 3 opens the search
        /// window, and any other tag does nothing.
        /// </summary>
        public void FunctionClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            switch (btn.Tag.ToString())
            {
                case "0":   //copy
                    SetFuncitonBtn((string)System.Windows.Application.Current.Resources["Copy"], (string)System.Windows.Application.Current.Resources["Finish"], BtnAction.Copy);
                    break;
                case "1":       //modify
                    SetFuncitonBtn((string)System.Windows.Application.Current.Resources["Modify"], (string)System.Windows.Application.Current.Resources["Finish"], BtnAction.Modify);
                    break;
                case "2"://insert
                    SetFuncitonBtn((string)System.Windows.Application.Current.Resources["Insert"], (string)System.Windows.Application.Current.Resources["Finish"], BtnAction.Insert);
                    break;
                case "3"://serach
                    SerachViewModel viewModel = new SerachViewModel(this._windowManager);
                    // ShowWindow opens the search window without blocking this one.
                    _windowManager.ShowWindow(viewModel);
                    break;
                default:
                    return;

            }
        }
        /// <summary>
        /// Toggles a sentence mode: choosing the active mode again returns to Add with "-" and "+",
        /// any other choice switches to it with the given labels. Every row except the last also
        /// gets its button visibility and edit state, while the last row takes only the label.
        /// </summary>
        void SetFuncitonBtn(string sFirst, string sLast, BtnAction action)
        {
            string sFirstLabel = sFirst;
            string sLastLabel = sLast;
            bool bShowAddbtn = true;
            //if pervious action equal to current action,back to init
            
            //else back to current action
            if (_SentenceAction == action)
            {
                sFirstLabel = "-";
                sLastLabel = "+";
                bShowAddbtn = true;
                _SentenceAction = BtnAction.Add;
            }
            else
            {
                sFirstLabel = sFirst;
                sLastLabel = sLast;
                _SentenceAction = action;
                if (_SentenceAction == BtnAction.Modify)
                {
                    bShowAddbtn = false;
                }
            }
            int nIndex = 0;
            foreach (Sentence item in SentenceCol)
            {
                if (nIndex == SentenceCol.Count - 1)
                {
                    item.AddbtnLabel = sLastLabel;
                }
                else
                {
                    item.AddbtnLabel = sFirstLabel;
                    // Only Modify turns bShowAddbtn off, so name editing is enabled in Modify mode
                    // alone.
                    item.ShowAddbtn = bShowAddbtn;
                    item.bEnableEdit = !bShowAddbtn;
                }
                nIndex++;
            }
        }
        
        public void LostEditFocus(object sender, RoutedEventArgs e)
        {            
            TextBox SentenceTextBox = sender as TextBox;
            if (SentenceTextBox == null)
            {
                return;
            }
            string text = SentenceTextBox.Text;
            // A count of exactly two rows with the typed name is taken as a duplicate; the message
            // is shown and the text box undoes its last change.
            var count = SentenceCol.Count(p => p.SentenceName == text);
            if (count == 2)
            {
                MessageBox.Show(String.Format("{0}已存在,請輸入其他名稱!",text));
                SentenceTextBox.Undo();
            }
        }
        
        //plus button
        //check copy or other , check exist for combo's channel
        public void AddbtnClick(object sender, RoutedEventArgs e)
        {            
            // The button's Content names the action and its Tag carries the row's 1-based Order;
            // any click marks the project unsaved.
            Button Addbtn = sender as Button;
            if (Addbtn == null)
            {
                return;
            }
                string sContent = Addbtn.Content.ToString();
            AddFuntion(sContent, Addbtn.Tag.ToString());
            GlobalData._bSaveProject = false;
        }

        /// <summary>
        /// Acts on a sentence row button by its label and the current mode: "+" appends, Insert
        /// adds before the clicked row, Copy duplicates it, "-" in Add mode deletes it, and other
        /// clicks outside Add mode end the mode.
        /// </summary>
        void AddFuntion(string conten,string tag)
        {            
            if (conten.Equals("+") || conten.Equals(System.Windows.Application.Current.Resources["Insert"]))
            {
                // Count includes the "+" row, so it is also the 1-based position of a row appended
                // before it.
                int nLastOrder = SentenceCol.Count;
                //畫面上的歌曲名稱加上系統設定名稱的以系統設定名稱為主排序
                var pattern = SentenceCol.Where(p => p.SentenceName.IndexOf("Sentence") > -1);
                // The new name is Sentence followed by one more than the highest numeric suffix:
                // Sentence0 and Sentence4 give Sentence5, and with none the name is Sentence0.
                // Replace removes every occurrence of Sentence before the numeric check.
                int nSentenceSubTitle = 0;
                foreach (Sentence item in pattern)
                {
                    string subItem = item.SentenceName.Replace("Sentence","");
                    if (GlobalFuntion.IsNumeric(subItem))
                    {
                        int nSubTitle = Convert.ToInt32(subItem) + 1;
                        if (nSubTitle > nSentenceSubTitle)
                        {
                            nSentenceSubTitle = nSubTitle;
                        }
                    }
                }
                                
                ObservableCollection<SentenceParam> sentenceParam_col = new ObservableCollection<SentenceParam>();
                sentenceParam_col.CollectionChanged += SentenceParamSub_CollectionChanged;
                // A new sentence starts with one voice step on voice 0 and its own "+" row.
                sentenceParam_col.Add(new SentenceParam() { ShowAddbtn = true, ShowControl = true, ControlStyle = EmunControl.Combo, AddbtnLabel = "-", Order = 1, ActionSelectIndex = 0, MuteTime = 500, VoiceCol = CopyVoiceCol(), VoiceSelectIndex = 0 });
                sentenceParam_col.Add(new SentenceParam() { ShowAddbtn = true, AddbtnLabel = "+", ShowControl = false, ControlStyle = EmunControl.Edit });
                // The length is voice 0's, or 0 while no voice is loaded.
                Sentence sentence_item = new Sentence() { ShowAddbtn = true, bEnableEdit = false, ShowControl = true, AddbtnLabel = "-", Order = nLastOrder, SentenceName = "Sentence" + nSentenceSubTitle.ToString(), SentenceData = sentenceParam_col , SentenceLength=(GlobalData._VoiceLengthCol.Count > 0 ? Convert.ToDouble(GlobalData._VoiceLengthCol[0]) : 0).ToString("0.000")};
                if (_SentenceAction == BtnAction.Insert)
                {
                    // In Insert mode the tag is the clicked row's Order; the new row takes that
                    // place, pushes the clicked row down, and wears the Insert label like the rows
                    // around it.
                    int nOrder = Convert.ToInt32(tag);
                    sentence_item.AddbtnLabel = conten;
                    SentenceCol.Insert(nOrder - 1, sentence_item);
                    nOrder=1;
                    //recompute widget content
                    //therer sentence lenth 0==sentence data is null
                    foreach (Sentence item in SentenceCol)
                    {
                        // Renumbers 1, 2, and so on over every row with step data, which leaves
                        // out the "+" row.
                        if (item.SentenceData != null)
                        {
                            item.Order = nOrder;
                            nOrder++;                    
                        }
                    }
                }
                else
                {
                    // Appending puts the row before the "+" row, then selects it and scrolls to
                    // the end.
                    SentenceCol.Insert(nLastOrder - 1, sentence_item);
                    SentenceSelectIndex = nLastOrder - 1;
                    UpdateScrollBarPostion();
                    return;
                }
            }
            else if (conten.Equals(System.Windows.Application.Current.Resources["Copy"]) && _SentenceAction == BtnAction.Copy)
            {
                //duplicate sentence copy                        
                int nCurrentSelectIndex = Convert.ToInt32(tag) - 1;
                string sPreviousName = SentenceCol[nCurrentSelectIndex].SentenceName;
                string NewSentenceName = "";
                int nCount = 0;
                while (true)
                {
                    // The copy is named <name>(k) with the smallest unused k from 0: Intro gives
                    // Intro(0), or Intro(1) when Intro(0) exists.
                    NewSentenceName = String.Format("{0}({1})", sPreviousName, nCount);
                    var count = SentenceCol.Count(p => p.SentenceName == NewSentenceName);
                    if (count == 0)
                    {
                        break;
                    }
                    nCount++;
                }
                // Each step, the "+" row included, is cloned, so edits to the copy do not change
                // the source steps.
                var newItem = new ObservableCollection<SentenceParam>(SentenceCol[nCurrentSelectIndex].SentenceData.Select(x => (SentenceParam)x.Clone()));
                newItem.CollectionChanged += SentenceParamSub_CollectionChanged;
                var refItem = SentenceCol[nCurrentSelectIndex];
                // The Sentence that TransExpV2<Sentence, Sentence>.Trans returns for the source
                // row then gets the cloned steps, the next order and the new name, and goes in
                // before the "+" row.
                var trans = TransExpV2<Sentence, Sentence>.Trans(refItem);
                trans.SentenceData = newItem;
                trans.Order = SentenceCol.Count;
                trans.SentenceName = NewSentenceName;
                SentenceCol.Insert(SentenceCol.Count - 1, trans);
            }
            else
            {
                if (_SentenceAction != BtnAction.Add)
                {
                    // Passing the active mode makes SetFuncitonBtn toggle back to Add, so the
                    // empty labels go unused.
                    SetFuncitonBtn("", "", _SentenceAction);
                }
                else
                {                    
                        //按下刪除時的動作
                        int tempOrder = Convert.ToInt32(tag);                        
                        // The filter is evaluated lazily as tempOrder advances, and with
                        // contiguous orders each later row still passes: deleting Order 2 of 1 to
                        // 4 turns 3 and 4 into 2 and 3.
                        SentenceCol.RemoveAt(tempOrder - 1);
                        var pattern = SentenceCol.Where(p => p.Order > tempOrder);
                        foreach (Sentence item in pattern)
                        {
                            if (item.AddbtnLabel != "+")
                            {
                                item.Order = tempOrder;
                                tempOrder++;
                            }
                         }                  

                }
            }
        }

        void SentenceSub_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Attaches SentencePropertyChanged to rows added and detaches it from rows removed;
            // Reset, which Clear raises, and Replace leave subscriptions as they are.
            if (args.Action == NotifyCollectionChangedAction.Remove && args.OldItems != null)
            {
                foreach (Sentence item in args.OldItems)
                {
                    if (item != null)
                    {
                        item.PropertyChanged -= SentencePropertyChanged;
                    }
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Sentence item in args.NewItems)
                {
                    if (item != null)
                    {
                        item.PropertyChanged += SentencePropertyChanged;

                    }
                }
            }

        }


        /// <summary>
        /// A renamed row sets the shown name, a Play flag turned on starts playback of the
        /// displayed steps, and one turned off closes the player.
        /// </summary>
        public void SentencePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Sentence item = sender as Sentence;
            if (e.PropertyName.Equals("SentenceName"))
            {             
                CurrentSelectSentence = item.SentenceName;
            }
            if (e.PropertyName.Equals("Play"))
            {
                if (item.Play)
                {
                    _nIndex = 0;
                    // Other playing rows are found by a different Order; the "+" row is left
                    // alone.
                    var toOthers = SentenceCol.Where(p => p.Play==true && p.Order != item.Order);
                    foreach (Sentence others in toOthers)
                    {
                        //復原menu已設定過的選單項目
                        if (others.AddbtnLabel != "+")
                        {
                            // The handler is detached while each flag is cleared, so the false
                            // value does not re-enter this method.
                            others.PropertyChanged -= SentencePropertyChanged;
                            others.Play = false;
                            others.PropertyChanged += SentencePropertyChanged;
                        }
                    }
                    // Playback uses CurrentSentenceParamCol, the selected sentence's steps, from
                    // step 0.
                    Play_Sentence();
                }
                else
                {
                    MediaElementObject.Close();
                }
            }
        }
        //function play_sentence usage        
        int _nIndex
        {
            get;
            set;
        }
        //player_MediaEnded event for play_sentence
        void Play_Sentence()
        {
            // Handles the step at _nIndex and returns; the next call comes from MediaEnded after a
            // voice or from the delayed task after a mute. Reaching the last index, the "+" row,
            // ends playback: the player closes, the counter resets, and a single playing row has
            // its flag cleared.
            if (_nIndex == CurrentSentenceParamCol.Count -1)
            {
                MediaElementObject.Close();
                _nIndex = 0;
                var pattern = SentenceCol.Where(p => p.Play == true);
                // Clearing the flag of the one playing row runs the stop branch of
                // SentencePropertyChanged.
                if (pattern.Count() == 1)
                {
                    foreach (Sentence item in pattern)
                    {
                        item.Play = false;
                        break;
                    }
                }
                return;
            }
            else 
            {
                if (CurrentSentenceParamCol[_nIndex].ControlStyle == EmunControl.Spin)
                {
                    // A mute step waits MuteTime milliseconds without blocking the window, then
                    // continues with the next step unless playback was stopped or restarted.
                    int nMuteIndex = _nIndex;
                    // FromCurrentSynchronizationContext runs the continuation in the context that
                    // started the delay, so the collections and the player are touched on that
                    // thread.
                    Task.Delay(CurrentSentenceParamCol[_nIndex].MuteTime).ContinueWith(t =>
                    {
                        // The continuation goes on only if no other step was reached meanwhile and
                        // some row is still playing.
                        if (_nIndex == nMuteIndex && SentenceCol.Any(p => p.Play))
                        {
                            _nIndex++;
                            Play_Sentence();
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    return;
                }
            }
            {
                 // A step without a voice, as in a sentence added before any voice was loaded,
                 // plays nothing.
                 if (CurrentSentenceParamCol[_nIndex].ControlStyle == EmunControl.Combo &&
                     CurrentSentenceParamCol[_nIndex].VoiceSelectIndex >= 0 &&
                     CurrentSentenceParamCol[_nIndex].VoiceCol.Count > CurrentSentenceParamCol[_nIndex].VoiceSelectIndex)
                 {
                     string fileName = CurrentSentenceParamCol[_nIndex].VoiceCol[CurrentSentenceParamCol[_nIndex].VoiceSelectIndex];
                     // MP3 names map to the WAV file with the same base name in Sound\Temp\Voice:
                     // intro.mp3 plays intro.wav.
                     if (fileName.ToLower().EndsWith(".mp3"))
                     {
                         fileName = fileName.Substring(0, fileName.LastIndexOf('.'))
                                 + ".wav";
                     }
                     MediaElementObject.Close();
                     string path = GlobalData._ProjectPath + @"\Sound\Temp\Voice\"
                         + fileName;
                     // A missing file starts nothing, so no MediaEnded follows for this step.
                     if (File.Exists(path))
                     {
                         MediaElementObject.Source = new Uri(path);
                         MediaElementObject.Play();
                     }

                 }
                // The index moves on at once; the next step runs when MediaEnded calls back in.
                _nIndex++;
            }
        }

        void player_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing before the next step frees the finished media before Play_Sentence sets a
            // new Source.
            MediaElementObject.Close();
            Play_Sentence();
        }

        /// <summary>
        /// Toggles the step list's insert mode between Add, labelled "-" and "+", and Modify,
        /// labelled Insert and Finish; nothing happens while no sentence is shown.
        /// </summary>
        public void FunctionInsertClick()
        {
            if (CurrentSentenceParamCol == null)
            {
                return;
            }
            string sFirstLabel = (string)System.Windows.Application.Current.Resources["Insert"];
            string sLastLabel = (string)System.Windows.Application.Current.Resources["Finish"];
            if (_SentenceParamAction == BtnAction.Add)
            {
                _SentenceParamAction = BtnAction.Modify;
                FunctionInsert(sFirstLabel, sLastLabel);
            }
            else
            {
                _SentenceParamAction = BtnAction.Add;
                FunctionInsert("-", "+");
            }

        }

        /// <summary>
        /// Labels every step row with sFirstLabel and the last row, the "+" row, with sLastLabel.
        /// </summary>
        public void FunctionInsert(string sFirstLabel, string sLastLabel)
        {
            int nIndex = 0;
            foreach (SentenceParam item in CurrentSentenceParamCol)
            {
                if (nIndex == CurrentSentenceParamCol.Count - 1)
                {
                    item.AddbtnLabel = sLastLabel;
                }
                else
                {
                    item.AddbtnLabel = sFirstLabel;
                }
                nIndex++;
            }
        }

        //plus button refer to combo csv file
        //check copy or others ,check exist for combo's channel
        public void SentenceAddbtnClick(object sender, RoutedEventArgs e)
        {
            
            // Acts on a step row button: "+" appends a voice step, Insert adds one before the
            // clicked step, Finish ends insert mode, and any other label deletes the step whose
            // Order is in the Tag.
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            string sContent = btn.Content.ToString();                
            if (sContent.Equals("+") || sContent.Equals(System.Windows.Application.Current.Resources["Insert"]))
            {                
                // Count includes the "+" row, so it is the new step's 1-based position once
                // inserted before that row: two steps plus the "+" row give Count 3, Order 3 and
                // index 2.
                int sentence_data_order = CurrentSentenceParamCol.Count;
                SentenceParam sentenceparam_item = new SentenceParam() { ShowAddbtn=true,ShowControl = true, ControlStyle = EmunControl.Combo, AddbtnLabel="-", Order = sentence_data_order,ActionSelectIndex=0,MuteTime=500,VoiceCol=CopyVoiceCol(),VoiceSelectIndex=0 };
                if (sContent.Equals("+"))
                {
                    CurrentSentenceParamCol.Insert(sentence_data_order - 1, sentenceparam_item);
                }
                else
                {
                    int nOrder = GlobalFuntion.String2Int(btn.Tag.ToString());
                    sentenceparam_item.AddbtnLabel = sContent;
                    CurrentSentenceParamCol.Insert(nOrder - 1, sentenceparam_item);

                    nOrder = 1;                    
                    foreach (SentenceParam item in CurrentSentenceParamCol)
                    {
                        // Numbering stops once nOrder reaches Count, so the first Count - 1 rows
                        // get 1, 2, and so on while the "+" row is skipped.
                        if (nOrder < CurrentSentenceParamCol.Count)
                        {
                            item.Order = nOrder;
                            nOrder++;                            
                        }
                    }
                }
            }
            else if (sContent.Equals(System.Windows.Application.Current.Resources["Finish"]))   //save
            {
                _SentenceParamAction = BtnAction.Add;                             
                FunctionInsert("-", "+");                
            }
            else
            {                     
                // Same lazy renumbering as a sentence delete: removing step 1 of steps 1 to 3
                // turns 2 and 3 into 1 and 2.
                int nOrder = Convert.ToInt32(btn.Tag);
                CurrentSentenceParamCol.RemoveAt(nOrder - 1);
                var pattern = CurrentSentenceParamCol.Where(p => p.Order > nOrder);
                foreach (SentenceParam item in pattern)
                {
                    if (item.AddbtnLabel != "+")
                    {
                        item.Order = nOrder;
                        nOrder++;
                    }
                }
            }

            // The length is recomputed for the displayed sentence.
            CalculateSentenceLenth();
            GlobalData._bSaveProject = false;
        }


        void SentenceParamSub_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Attaches SentenceParamPropertyChanged to added steps and detaches it from removed
            // ones, so step edits update the length.
            if (args.Action == NotifyCollectionChangedAction.Remove && args.OldItems != null)
            {
                foreach (SentenceParam item in args.OldItems)
                {
                    if (item != null)
                    {
                        item.PropertyChanged -= SentenceParamPropertyChanged;

                    }
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (SentenceParam item in args.NewItems)
                {
                    if (item != null)
                    {
                        item.PropertyChanged += SentenceParamPropertyChanged;

                    }
                }
            }

        }
        /// <summary>
        /// Action 0 makes a step a voice combo and any other value a mute spin; that change, a new
        /// mute time or a new voice choice recomputes the shown sentence's length and marks the
        /// project unsaved.
        /// </summary>
        public void SentenceParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SentenceParam item = sender as SentenceParam;
            if (e.PropertyName.Equals("ActionSelectIndex"))
            {
                if (item.ActionSelectIndex == 0)
                {
                    item.ControlStyle = EmunControl.Combo;
                }
                else 
                {
                    item.ControlStyle = EmunControl.Spin;
                }
                CalculateSentenceLenth();
                GlobalData._bSaveProject = false;
            }
            else if (e.PropertyName.Equals("MuteTime") ||
                    e.PropertyName.Equals("VoiceSelectIndex"))
            {
                CalculateSentenceLenth();
                GlobalData._bSaveProject = false;
            }
        }

        /// <summary>
        /// Sums seconds over the displayed sentence, which stays the previous one while the "+" row
        /// is selected: mutes count as MuteTime/1000, voices come from
        /// _VoiceLengthCol. Example: a 500 ms mute and a 1.2 s voice give "1.700". Play steps
        /// without a valid voice index add nothing.
        /// </summary>
        void CalculateSentenceLenth()
        {
            // Matched by reference, so the sentence updated is the one whose step list is shown.
            Sentence sentence = SentenceCol.FirstOrDefault(p => p.SentenceData != null && p.SentenceData == CurrentSentenceParamCol);
            if (sentence == null)
            {
                return;
            }

            double nLength = 0;
            foreach (SentenceParam item in sentence.SentenceData)
            {
                if (item.ControlStyle == EmunControl.Spin)
                {
                    nLength += (((double)item.MuteTime) / 1000);
                }
                else if (item.ControlStyle == EmunControl.Combo && 
                        item.VoiceSelectIndex != -1 &&
                        GlobalData._VoiceLengthCol.Count > item.VoiceSelectIndex )
                {
                    nLength += Convert.ToDouble(GlobalData._VoiceLengthCol[item.VoiceSelectIndex]);
                }
            }
            sentence.SentenceLength = nLength.ToString("0.000");
        }
        /// <summary>
        /// Closes the player and clears the Play flag when exactly one row is playing, which also
        /// makes a pending mute continuation stop at its check.
        /// </summary>
        public void StopPlay()
        {
            MediaElementObject.Close();
            var pattern = SentenceCol.Where(p => p.Play == true);
            if (pattern.Count() == 1)
            {
                foreach (Sentence item in pattern)
                {
                    item.Play = false;
                    break;
                }
            }
        }
    }
}
