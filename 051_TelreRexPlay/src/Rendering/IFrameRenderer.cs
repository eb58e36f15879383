using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Play.Decoding;

#nullable enable

namespace TelreRex.Play.Rendering
{
    /// <summary>
    /// Renders the decoded frame image onto <see cref="IRenderTarget{TImage}" />.
    /// </summary>
    /// <typeparam name="TImage">The image type to render onto.</typeparam>
    public interface IFrameRenderer<TImage> : IDisposable
    {
        /// <summary>
        /// Подготавливает кадр для рендеринга на указанном целевом объекте.
        /// </summary>
        /// <param name="renderTarget">Объект, на который будет рендериться кадр.</param>
        /// <param name="decodedFrame">Декодированный кадр, который нужно отрендерить.</param>
        void PrepareFrame(
            IRenderTarget<TImage>? renderTarget,
            [NotNull] IDecodedFrame decodedFrame);

        /// <summary>
        /// Рендерит кадр на целевом объекте.
        /// </summary>
        /// <param name="renderTarget">Объект, на который будет рендериться кадр.</param>
        /// <param name="decodedFrame">Декодированный кадр, который нужно отрендерить.</param>
        /// <param name="cancellationToken">Токен для отмены асинхронной операции.</param>
        /// <returns>Задача, представляющая асинхронную операцию рендеринга.</returns>
        Task RenderOnTargetAsync(
            IRenderTarget<TImage>? renderTarget,
            IDecodedFrame? decodedFrame,
            CancellationToken cancellationToken);

        /// <summary>
        /// Создает экземпляр нового контейнера изображения для обработки кадров.
        /// </summary>
        /// <returns>Новый экземпляр контейнера изображения.</returns>
        IImageHolder<TImage> CreateHolder();
    }
}
