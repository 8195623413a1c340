/*
 * Gives each button a numeric ID, and each digit key carries its own digit except Key_0, which is
 * 10.
 */
namespace IxreVo
{
    //Buttons each need an enumerated ID
    public enum ButtonID
    {
        NotSet = 0,

        Key_1 = 1,
        Key_2 = 2,
        Key_3 = 3,
        Key_4 = 4,
        Key_5 = 5,
        Key_6 = 6,
        Key_7 = 7,
        Key_8 = 8,
        Key_9 = 9,
        Key_0 = 10,
        
        /// <summary>
        /// Members without explicit values continue after Key_0, so Clear is 11, Void 14, Settings
        /// 24 and Options 27.
        /// </summary>
        Clear,
        Delete,
        Enter,
        Void,

        Start_Job,
        Batch,
        Clock_In,
        Post_Stock,
        Stop_Job,
        Break,
        Start_Break,
        End_Break,
        Clock_Out,
        Settings,

        Dash,
        DecimalPoint,
        Options
    }
}
