namespace Jalderia.Base.Rmb {
    /// <summary>
    /// Определяет тип загрузочного устройства, для загрузки RMB.
    /// </summary>
    public enum RmbTargetType
    {
        /// <summary>
        /// Undefined is 0, the default. Flash, Iso and Pxe are 1, 2 and 3.
        /// </summary>
        Undefined,

        Flash,

        Iso,

        Pxe
    }
}
