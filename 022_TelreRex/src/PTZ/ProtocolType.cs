namespace TelreRex.PTZ
{
    /// <summary>
    /// Off is 0, so a default value means no PTZ protocol.
    /// </summary>
    internal enum ProtocolType : int
    {
        /// <summary>
        /// Отключен
        /// </summary>
        Off = 0,

        /// <summary>
        /// Pelco-D
        /// </summary>
        PelcoD,

        /// <summary>
        /// Panasonic 850
        /// </summary>
        Panasonic_850,

        /// <summary>
        /// DynaColor
        /// </summary>
        DTRX,

        /// <summary>
        /// CNB800
        /// </summary>
        CNB800,

        /// <summary>
        /// LILIN
        /// </summary>
        LILIN,

        /// <summary>
        /// Fastrax
        /// </summary>
        Fastrax,

        /// <summary>
        /// EverFocus
        /// </summary>
        Everfocus,

        /// <summary>
        /// SrvImp
        /// </summary>
        SrvImp
    }
}
