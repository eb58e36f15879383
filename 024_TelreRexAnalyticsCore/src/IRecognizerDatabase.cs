using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Source of the objects used for recognition.
    /// </summary>
    public interface IRecognizerDatabase
    {
        /// <summary>
        /// Получает список объектов на распознование
        /// </summary>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Список объектов на распознавание</returns>
        Task<IReadOnlyList<IdentifiedObject>> GetAllRecognitionObjectsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Вызывается когда список объектов на распознавание был изменен
        /// </summary>
        event EventHandler IdentifiedChanged;
    }
}
