namespace Siemens.VirtualPlatform.Common.VMxIOMCPViewlet
{
    /// <summary>
    /// The panel's elements: None, the keys in the order of their PLC input bits, then the two
    /// override switches and the key switch.
    /// </summary>
    public enum VMxIOMCPElementIdentityEnum
    {
        None,
        JOG,
        MDA,
        AUTO,
        REPOS,
        REF_POINT,
        TEACH_IN,
        INC_1,
        INC_10,
        INC_100,
        INC_1000,
        INC_10000,
        INC_VAR,
        RESET,
        SINGLE_BLOCK,
        CYCLE_STOP,
        CYCLE_START,
        FEED_STOP,
        FEED_START,
        SPINDLE_STOP,
        SPINDLE_START,
        AXIS_X,
        AXIS_Y,
        AXIS_Z,
        AXIS_4,
        AXIS_5,
        AXIS_6,
        DIRECTION_MINUS,
        RAPID,
        DIRECTION_PLUS,
        WCS_MCS,
        KEY_T1,
        KEY_T2,
        KEY_T3,
        KEY_T4,
        KEY_T5,
        KEY_T6,
        EMERGENCY_STOP,
        FEED_OVERRIDE,
        SPINDLE_OVERRIDE,
        KEY_SWITCH
    }
}
