namespace TubeMarking.Models
{
    public enum BorderType
    {
        无边框,
        下划线,
        直角实线,
        双线直角,
        圆角实线,
        双线圆角,
        圆角虚线,
        直角虚线,

        None = 无边框,
        Underline = 下划线,
        Line = 直角实线,
        VerLine = 双线直角,
        Rectangle = 圆角实线,
        VerRect = 双线圆角,
        RecttoRound = 圆角虚线,
        DashedLine = 直角虚线,

        方框 = 直角实线,
        圆角方框 = 圆角实线,
        下方划线 = 直角虚线,
        下圆角划线 = 圆角虚线,
        椭圆 = 双线圆角,
        下椭圆划线 = 双线直角
    }
}
