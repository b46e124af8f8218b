namespace Zalvivo.Data
{
    /// <summary>
    /// One status word shared by several messages: currency (ADD, SPEND), build keys (CURRENT,
    /// ADD, MOVE, DELETE), cable buttons (CONNECT, CUSTOM), level loads (CURRENT, NEXT, CUSTOM),
    /// repair jobs (BEGIN, END), lights (ON, OFF) and the game result (WON, LOST, NONE).
    /// </summary>
    public enum GenericStatus
    {
        NONE = 0,
        ADD,
        SPEND,
        CONNECT,
        CUSTOM,
        DELETE,
        MOVE,
        CURRENT,
        NEXT,
        BEGIN,
        END,
        ON,
        OFF,
        WON,
        LOST
    }
}
