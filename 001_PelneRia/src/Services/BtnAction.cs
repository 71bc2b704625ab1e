/*
 * Names four button actions: Add, Copy, Modify and Insert.
 */
using System.Windows.Controls;
using System.Windows;

namespace PelneRia.Services
{
    public enum BtnAction
    {
        Add,
        Copy,
        Modify,
        Insert
    }
}
