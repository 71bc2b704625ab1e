/*
 * Plain property holders: an action with its message text, a window enable flag, and a data string
 * that UpdateDataMessage also returns from ToString.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using PelneRia.Services;


namespace PelneRia.Services
{
    public class MyActionMessage
    {
        public string sAction { get; set; }
        public string sMessage { get; set; }
    }
    public class EnableWinodwMessage
    {
        public bool bEnable { get; set; }
    }
    public class UpdateDataMessage
    {
        public string Str { get; set; }
        public override string ToString()
        {
            return Str;
        }
    }
}
