/*
 * Carries the state of a progress display for binding: a tip text, a percent value with its own
 * text, a foreground brush and a warning flag. Each setter stores the value and raises
 * PropertyChanged.
 */
using Caliburn.Micro;
using System.Windows.Media;

namespace PelneRia.ViewModels
{
    public class ProgressData : PropertyChangedBase
    {
        private string _Tip;
        /// <summary>
        /// Persent and PersenText are independent, so setting the number does not rewrite the text
        /// and callers update both. No range check keeps Persent within 0 to 100.
        /// </summary>
        private int _Persent;
        private string _PersenText;
        private Brush _ForegroundBrush;
        private bool _ShowWarnning;


        public string Tip
        {

            get { return _Tip; }
            set
            {
                _Tip = value;
                
                NotifyOfPropertyChange(() => Tip);
            }
        }

        public int Persent
        {

            get { return _Persent; }
            set
            {
                _Persent = value;

                NotifyOfPropertyChange(() => Persent);
            }
        }

        public string PersenText
        {

            get { return _PersenText; }
            set
            {
                _PersenText = value;

                NotifyOfPropertyChange(() => PersenText);
            }
        }

        public Brush ForegroundBrush
        {

            get { return _ForegroundBrush; }
            set
            {
                _ForegroundBrush = value;

                NotifyOfPropertyChange(() => ForegroundBrush);
            }
        }

        public bool ShowWarnning
        {

            get { return _ShowWarnning; }
            set
            {
                _ShowWarnning = value;

                NotifyOfPropertyChange(() => ShowWarnning);
            }
        }


    }
}
