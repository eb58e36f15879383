using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Play.Rendering;

namespace TelreRex.Play.Video;

/// <summary>
/// Представляет<see cref="IVideoPipeline{TImage}"/> воспроизведения видео, определяет методы для запуска, приостановки, отмены приостановки и создания новых снимков видео с помощью <see cref="IRenderTarget{TImage}"/>.
/// </summary>
/// <typeparam name="TImage">Тип изображения, используемый в операции рендеринга видео.</typeparam>
public interface IVideoPipeline<TImage>
{
    /// <summary>
    /// renderTarget must not be null.
    /// </summary>
    void Start([NotNull] IRenderTarget<TImage> renderTarget);
    Task StopAsync();

    /// <summary>
    /// Suspend and Unsuspend form a pair that is separate from Start and StopAsync.
    /// </summary>
    void Suspend();
    void Unsuspend();

    /// <summary>
    /// Like ReDrawLastFrameAsync, this takes its own target, which may differ from the one given to
    /// Start.
    /// </summary>
    Snapshot<TImage> CreateVideoSnapshot(IRenderTarget<TImage> renderTarget);

    /// <summary>
    /// Перерисовывает последний полученный кадр на новом <see cref="IRenderTarget{TImage}"/>.
    /// </summary>
    /// <param name="renderTarget">Целевой объект отрисовки, на который нужно перерисовать кадр.</param>
    /// <returns><see cref="Task"/>, представляющий асинхронную операцию.</returns>
    Task ReDrawLastFrameAsync(IRenderTarget<TImage> renderTarget);
}
