/*
 * Holds one sentence as a bindable model: a name, a length kept as text, an order, flags for
 * editing, playing and the add button, and a collection of SentenceParam entries. Each setter
 * stores the value and then raises PropertyChanged through Caliburn.Micro's
 * NotifyOfPropertyChange. No setter checks for equality, so assigning the same value again still
 * notifies bindings.
 */
using Caliburn.Micro;
using System.Collections.ObjectModel;

namespace PelneRia.Models
{
    public class Sentence : PropertyChangedBase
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

        /// <summary>
        /// Order is a plain int with no range check, so negative or duplicate values are stored as
        /// given.
        /// </summary>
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
        private bool _bEnableEdit;

        public bool bEnableEdit
        {
            get { return _bEnableEdit; }
            set
            {
                _bEnableEdit = value;
                NotifyOfPropertyChange(() => bEnableEdit);
            }
        }

        private string _SentenceName;

        public string SentenceName
        {
            get { return _SentenceName; }
            set
            {
                _SentenceName = value;
                NotifyOfPropertyChange(() => SentenceName);
            }
        }

        /// <summary>
        /// The length is kept as a string and shown as given, since nothing here parses or
        /// validates it.
        /// </summary>
        private string _SentenceLength;

        public string SentenceLength
        {
            get { return _SentenceLength; }
            set
            {
                _SentenceLength = value;
                NotifyOfPropertyChange(() => SentenceLength);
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
        /// <summary>
        /// SentenceData notifies only when the whole collection reference is replaced. Adding or
        /// removing items inside it is reported by the ObservableCollection's own CollectionChanged
        /// event instead. Null is accepted and stored.
        /// </summary>
        private ObservableCollection<SentenceParam> _SentenceData;

        public ObservableCollection<SentenceParam> SentenceData
        {
            get { return _SentenceData; }
            set
            {
                _SentenceData = value;
                NotifyOfPropertyChange(() => SentenceData);
            }
        }

      

    }
}
