/*
 * Flags enum whose low values overlap: Block (3), Partial (5) and Local (9) each contain Single's
 * bit 1.
 */
namespace Matrix.Workstation.Commands
{
    
    [System.Flags]
    public enum SystemAcknowledgeMode
    {
        None = 0,
        Single = 1,
        Block = 3,
        Partial = 5,
        /// <summary>
        /// 3 | 5 gives 7, so HasFlag(Single) is also true for this value.
        /// </summary>
        BlockPartial = Block | Partial,
        Local = 9,
        BlockLocal = Block | Local,

        Nothing = 256,
        NothingSingle = Nothing | Single,
        NothingBlock = Nothing | Block,
        NothingLocal = Nothing | Local,
        GlobalFieldAck = 16,
        GlobalField = 32,
        GlobalAcknowledgable = 64
    }
}
