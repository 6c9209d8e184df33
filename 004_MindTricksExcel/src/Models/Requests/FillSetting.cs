/*
 * Defines public fill-setting values numbered from 1, so default(FillSetting) is 0 and names no
 * member.
 */
namespace Mind.Tricks.Excel.Models.Requests
{
    public enum FillSetting
    {
        ValueOnly = 1,

        CarryForward = 2,

        Null = 3
    }
}
