/*
 * Six values, Text through CheckBox, numbered 0 to 5 in order.
 */
namespace PelneRia.Services
{
    //选择控件类型
    public enum EmunControl
    {
        Text,
        Edit,
        Combo,
        Spin,
        Radio,
        CheckBox
    }

}
