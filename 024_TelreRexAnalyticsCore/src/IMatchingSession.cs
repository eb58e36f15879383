using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Disposable, so dispose the session once matching is done.
    /// </summary>
    public interface IMatchingSession : IDisposable
    {
        /// <summary>
        /// Выполняет сравнение лица
        /// </summary>
        /// <param name="face">Эталонный образец для сравнения</param>
        /// <returns>Процент схожести</returns>
        Percentage MatchFace(FaceIdentificationProperties face);
    }
}
