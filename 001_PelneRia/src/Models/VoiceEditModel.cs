/*
 * Holds the editable settings of one voice item for binding: file name, channel count, sample
 * rate, length text, format, code and encode sizes, and option lists with selected indices for
 * format, compression and bandwidth. Setters store the value and raise PropertyChanged, and the
 * format index also derives IsShowSBC. GetCompress and GetBandwidth turn the compression and
 * bandwidth indices into numbers from fixed private tables. Each falls back to a default when the
 * index is out of range, so numbers are read through them rather than from the option strings.
 */
using Caliburn.Micro;
using System;
using System.Collections.ObjectModel;


namespace PelneRia.Models
{
    public class VoiceEditModel : PropertyChangedBase
    {
        private bool _ShowAddbtn;

        public bool ShowAddbtn
        {
            get { return _ShowAddbtn; }
            set
            {
                _ShowAddbtn = value;
                NotifyOfPropertyChange(() => ShowAddbtn);
            }
        }

        private string _AddbtnLabel;

        public string AddbtnLabel
        {
            get { return _AddbtnLabel; }
            set
            {
                _AddbtnLabel = value;
                NotifyOfPropertyChange(() => AddbtnLabel);
            }
        }

        /// <summary>
        /// CanChangeEncode is only stored and notified; nothing in this class reads it.
        /// </summary>
        private bool _CanChangeEncode;

        public bool CanChangeEncode
        {
            get { return _CanChangeEncode; }
            set
            {
                _CanChangeEncode = value;
                NotifyOfPropertyChange(() => CanChangeEncode);
            }
        }

        private bool _ShowControl;

        public bool ShowControl
        {
            get { return _ShowControl; }
            set
            {
                _ShowControl = value;
                NotifyOfPropertyChange(() => ShowControl);
            }
        }

        private int _Order;

        public int Order
        {
            get { return _Order; }
            set
            {
                _Order = value;
                NotifyOfPropertyChange(() => Order);
            }
        }

        private string _FielName;

        public string FielName
        {
            get { return _FielName; }
            set
            {
                _FielName = value;
                NotifyOfPropertyChange(() => FielName);
            }
        }

        /// <summary>
        /// nChannel is an auto-property that raises no notification, so a binding to it is not told
        /// when the value changes later.
        /// </summary>
        public int nChannel { get; set; }

        private int _SampleRate;

        public int SampleRate
        {
            get { return _SampleRate; }
            set
            {
                _SampleRate = value;
                NotifyOfPropertyChange(() => SampleRate);
            }
        }

        private string _VoiceLength;

        public string VoiceLength
        {
            get { return _VoiceLength; }
            set
            {
                _VoiceLength = value;
                NotifyOfPropertyChange(() => VoiceLength);
            }
        }

        private string _Foramt;

        public string Foramt
        {
            get { return _Foramt; }
            set
            {
                _Foramt = value;
                NotifyOfPropertyChange(() => Foramt);
            }
        }


        private ObservableCollection<string> _ForamtOption;

        public ObservableCollection<string> ForamtOption
        {
            get { return _ForamtOption; }
            set
            {
                _ForamtOption = value;
                NotifyOfPropertyChange(() => ForamtOption);
            }
        }

        private int _ForamtSelectIndex;

        public int ForamtSelectIndex
        {
            get { return _ForamtSelectIndex; }
            set
            {
                _ForamtSelectIndex = value;
                // IsShowSBC is recomputed only when the index points inside a non-null
                // ForamtOption. A -1 from a cleared selector, or an out-of-range index, leaves
                // IsShowSBC at its previous value. It becomes true only when the chosen text
                // equals "SBC" exactly (ordinal, case-sensitive) and ShowControl is already true.
                // ShowControl and ForamtOption therefore have to be set before this index, because
                // changing ShowControl afterwards does not update IsShowSBC.
                if ((null != ForamtOption) && (_ForamtSelectIndex >= 0) && (ForamtOption.Count > _ForamtSelectIndex))
                {
                    IsShowSBC = ForamtOption[_ForamtSelectIndex].Equals("SBC") && ShowControl;
                }
                // This notification fires after IsShowSBC has already notified, so listeners see
                // the derived flag change first.
                NotifyOfPropertyChange(() => ForamtSelectIndex );
            }
        }

        private bool _IsShowSBC;

        public bool IsShowSBC
        {
            get { return _IsShowSBC; }
            set
            {
                _IsShowSBC = value;
                NotifyOfPropertyChange(() => IsShowSBC);
            }
        }

        private ObservableCollection<string> _CompressOption;

        public ObservableCollection<string> CompressOption
        {
            get { return _CompressOption; }
            set
            {
                _CompressOption = value;
                NotifyOfPropertyChange(() => CompressOption);
            }
        }

        private int _CompressSelectIndex;

        public int CompressSelectIndex
        {
            get { return _CompressSelectIndex; }
            set
            {
                _CompressSelectIndex = value;
                NotifyOfPropertyChange(() => CompressSelectIndex);
            }
        }
        /// <summary>
        /// The table is indexed by the position in CompressSelectIndex, not by the text held in
        /// CompressOption.
        /// </summary>
        int[] CompressList = { 160, 240, 320, 480, 640 };
        public int GetCompress()
        {
            // 320 is returned when the index falls outside the table: index 3 gives 480, while -1
            // or 5 gives 320.
            int Compress = 320;
            if ((CompressSelectIndex < CompressList.Length) && (CompressSelectIndex >= 0))
            {
                Compress = CompressList[CompressSelectIndex];
            }
            return Compress;
        }

        private ObservableCollection<string> _BnadwidthOption;

        public ObservableCollection<string> BnadwidthOption
        {
            get { return _BnadwidthOption; }
            set
            {
                _BnadwidthOption = value;
                NotifyOfPropertyChange(() => BnadwidthOption);
            }
        }

        private int _BnadwidthSelectIndex;

        public int BnadwidthSelectIndex
        {
            get { return _BnadwidthSelectIndex; }
            set
            {
                _BnadwidthSelectIndex = value;
                NotifyOfPropertyChange(() => BnadwidthSelectIndex);
            }
        }

        int[] bandwidthList = { 10, 12, 14 };
        public int GetBandwidth()
        {
            // Follows the same pattern as GetCompress: index 0 gives 10 and index 2 gives 14. Any
            // index outside 0 to 2 falls back to 14, which is also the last table entry.
            int nBandwidth = 14;
            if( (BnadwidthSelectIndex < bandwidthList.Length) && (BnadwidthSelectIndex >= 0))
            {
                nBandwidth = bandwidthList[BnadwidthSelectIndex];
            }
            return nBandwidth;
        }

        /// <summary>
        /// CodeSize and EncodeSize are plain stored numbers; nothing in this class computes or
        /// checks them.
        /// </summary>
        private int _CodeSize;

        public int CodeSize
        {
            get { return _CodeSize; }
            set
            {
                _CodeSize = value;
                NotifyOfPropertyChange(() => CodeSize);
            }
        }


        private int _EncodeSize;

        public int EncodeSize
        {
            get { return _EncodeSize; }
            set
            {
                _EncodeSize = value;
                NotifyOfPropertyChange(() => EncodeSize);
            }
        }

        private bool _Play;

        public bool Play
        {
            get { return _Play; }
            set
            {
                _Play = value;
                
                NotifyOfPropertyChange(() => Play);
            }
        }


    }
}
