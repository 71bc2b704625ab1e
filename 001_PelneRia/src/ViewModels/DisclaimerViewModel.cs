/*
 * Loads a license text whose file name depends on the current UI culture and exposes it as a
 * bindable property; TryClose sets DialogResult on the Window that GetView returns.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using System.IO;
using PelneRia.Services;
using System.Windows.Controls;
using System.Windows.Baml2006;
using System.Windows.Markup;
using System.Threading;
using System.ComponentModel;

namespace PelneRia.ViewModels
{
    public class DisclaimerViewModel : Caliburn.Micro.Screen
    {
        private string _StrLicense = "";
        public DisclaimerViewModel()
        {
            // The number only selects a file: zh-CN reads Sources\License\License(936).txt under
            // the base directory, zh-TW uses 950, and every other culture, including a null one,
            // uses 1252. File.ReadAllText does not use this number as an encoding.
            int iEnc = 1252;
            switch (System.Threading.Thread.CurrentThread.CurrentUICulture?.Name)
            {
                case "zh-CN":
                    iEnc = 936;
                    break;
                case "zh-TW":
                    iEnc = 950;
                    break;
                default:
                    break;
            };
            var strFileName = System.AppDomain.CurrentDomain.BaseDirectory + $"Sources\\License\\License({iEnc}).txt";
            // A missing file leaves StrLicense as the empty string it starts with.
            if (File.Exists(strFileName))
            {
                StrLicense = File.ReadAllText(strFileName);
            }
        }

        public string StrLicense
        {
            get { return _StrLicense; }
            set
            {
                if (_StrLicense != value)
                {
                    _StrLicense = value;
                    NotifyOfPropertyChange(() => StrLicense);
                }
            }
        }
        /// <summary>
        /// WPF closes a window shown with ShowDialog as soon as DialogResult is set, so both true
        /// and false close it.
        /// </summary>
        public void TryClose(bool b)
        {
            (GetView() as Window).DialogResult = b;
        }
    }
}
