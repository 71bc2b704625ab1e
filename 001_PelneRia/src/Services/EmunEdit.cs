/*
 * Enum of three values, Voice, Sentence and NOT, numbered 0 to 2.
 */
using System.Windows.Controls;
using System.Windows;

namespace PelneRia.Services
{
    public enum EmunEdit
    {
        Voice,
        Sentence,
        NOT
    }
}
