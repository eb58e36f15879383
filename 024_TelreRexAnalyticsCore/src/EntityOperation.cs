namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Операции с объектом в репозитории.
    /// </summary>
    public enum EntityOperation
    {
        /// <summary>
        /// Создать новый объект.
        /// </summary>
        Create,

        /// <summary>
        /// Прочитать описание объектов.
        /// </summary>
        Read,

        /// <summary>
        /// Обновить объект.
        /// </summary>
        Update,

        /// <summary>
        /// Удалить объект.
        /// </summary>
        Delete
    }
}
