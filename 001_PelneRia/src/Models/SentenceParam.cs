/*
 * Describes one parameter of a sentence as a bindable model: its control style, a chosen action
 * index, a mute time, and a list of voice names with the selected one. Every setter stores the
 * value and raises PropertyChanged, and only VoiceSelectIndex alters its input first. Clone
 * returns a shallow copy, so an entry can be duplicated and its scalar fields then changed
 * independently.
 */
using Caliburn.Micro;
using PelneRia.Services;
using System;
using System.Collections.ObjectModel;

namespace PelneRia.Models
{
    public class SentenceParam : PropertyChangedBase, ICloneable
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

        private Services.EmunControl _ControlStyle;

        public Services.EmunControl ControlStyle
        {
            get { return _ControlStyle; }
            set
            {
                _ControlStyle = value;
                NotifyOfPropertyChange(() => ControlStyle);
            }
        }
        private int _ActionSelectIndex;

        public int ActionSelectIndex
        {
            get { return _ActionSelectIndex; }
            set
            {
                _ActionSelectIndex = value;
                NotifyOfPropertyChange(() => ActionSelectIndex);
            }
        }

        private int _MuteTime;

        public int MuteTime
        {
            get { return _MuteTime; }
            set
            {
                _MuteTime = value;
                NotifyOfPropertyChange(() => MuteTime);
            }
        }

        private ObservableCollection<string> _VoiceCol;

        public ObservableCollection<string> VoiceCol
        {
            get { return _VoiceCol; }
            set
            {
                _VoiceCol = value;
                NotifyOfPropertyChange(() => VoiceCol);
            }
        }

        private int _VoiceSelectIndex;

        public int VoiceSelectIndex
        {
            get { return _VoiceSelectIndex; }
            set
            {
                _VoiceSelectIndex = value;
                // A selector reports -1 when it has no selection, for example after its items are
                // replaced, and that is turned into 0 so the first voice stays selected. Only -1
                // is changed: -2, or an index past the end of VoiceCol, is stored as given. 0 is
                // stored even when VoiceCol is empty or null.
                if (_VoiceSelectIndex == -1)
                {
                    _VoiceSelectIndex = 0;
                }
                NotifyOfPropertyChange(() => VoiceSelectIndex);
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies fields one by one, so the clone shares the same VoiceCol
            // instance with the original. Changing that list's items through one is seen by the
            // other, while reassigning VoiceCol on one is not.
            return this.MemberwiseClone();
        }
    }
}
