namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// список состояний приема алерта (в соответствии с ENUM на DBServer-е)
    /// </summary>
        public enum StateOfAcceptEvent
        {
            /// <summary>
            /// Новая тревога
            /// </summary>
            New = 0,

            /// <summary>
            /// Захвачена овтетственным или администратором  
            /// </summary>
            Captured,

            /// <summary>
            /// Помечено, как явно дублированная тревога 
            /// </summary>
            MarkedDouble,

            /// <summary>
            /// Помечено, как явно ложная тревога 
            /// </summary>
            MarkedFalse,

            /// <summary>
            /// Отрабатывается отвечающим, но не завершено истекло установленное время 
            /// </summary>
            Processing,

            /// <summary>
            /// Завершено оператором и заполнено поле результата обработки тревоги 
            /// </summary>
            Handled,

            /// <summary>
            /// Завершено и выполнено сохранение 
            /// </summary>
            Released,

            /// <summary>
            /// перешло на следующий уровень/группу 
            /// </summary>
            Escalated,

            /// <summary>
            /// тревога просрочена 
            /// </summary>
            Expired,

            /// <summary>
            /// Вытеснено (040's feed)
            /// </summary>
            PushedOut,

            /// <summary>
            /// Состояние не задано (040's feed)
            /// </summary>
            Undefined,

            MarkedAsDouble = MarkedDouble,
            MarkedAsFalse = MarkedFalse
        }
}
