/*
 * Partial MyTheme class whose constructor is empty and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using PelneRia.Services;

namespace MyOwnerDrawnWindow.Resource_Dictionaries
{
    public partial class MyTheme
    {
        public MyTheme()
        {
        }
    }
}
