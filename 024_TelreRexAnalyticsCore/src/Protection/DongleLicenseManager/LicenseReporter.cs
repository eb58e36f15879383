/*
 * Adapts each Guardant license-reading callback into a Russian-language message sent to a single
 * NonDublicateReporter. The only state is the wrapped reporter. Each method formats the dongle id,
 * error code, exception message or value into the text and calls Report once.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Guardant.Domain;
using TelreRex.Guardant.Interop;
using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Protection.DongleLicenseManager;

class LicenseReporter : IGuardantReadLicenseReporter
{
    /// <summary>
    /// Supplied by the caller and never disposed here.
    /// </summary>
    private readonly LicenseWatcher.NonDublicateReporter _reporter;
    public LicenseReporter(LicenseWatcher.NonDublicateReporter reporter) => _reporter = reporter;
    /// <summary>
    /// Left empty: this class holds no resources of its own.
    /// </summary>
    public void Dispose() { }
    /// <summary>
    /// Includes the process's OS architecture in the message.
    /// </summary>
    public void OsPlatformUnsupported() => _reporter.Report($"Данная платформа ({RuntimeInformation.OSArchitecture}) не поддерживается");
    public void CodeRunError(DongleId dongleId, Exception exception) => _reporter.Report($"Ошибка выполнения кода на ключе '{dongleId}': {exception.Message}");
    /// <summary>
    /// Overload for native error codes; the overload above reports an exception's message instead.
    /// </summary>
    public void CodeRunError(DongleId dongleId, global::Guardant.GrdE errorCode) => _reporter.Report($"Ошибка выполнения кода на ключе '{dongleId}': {errorCode}");
    public void DongleReleaseError(DongleId dongleId, global::Guardant.GrdE errorCode) => _reporter.Report($"Попытка освобождения ключа '{dongleId}' завершилась с ошибкой {errorCode}");
    public void DongleCaptureError(DongleId dongleId, global::Guardant.GrdE errorCode) => _reporter.Report($"Попытка захвата ключа '{dongleId}' завершилась с ошибкой {errorCode}");
    public void LicenseBytesTooShort(DongleId dongleId, int licenseBytesLength, int expectedLength)
        => _reporter.Report($"Данные на ключе '{dongleId}' имеют длину {licenseBytesLength} меньше ожидаемой {expectedLength}");
    public void InvalidHash(DongleId dongleId) => _reporter.Report($"Неверная подпись на ключе '{dongleId}'");
    public void UnsupportedVersion(byte version) => _reporter.Report($"Неподдерживаемая версия {version} ключа. Обновите ПО.");
    public void DongleReadLicenseBytesError(DongleId dongleId, global::Guardant.GrdE errorCode) => _reporter.Report($"Ошибка чтения данных ключа '{dongleId}': {errorCode}");
    /// <summary>
    /// AnalyticsLicenseComposer.AddModule calls this for a key it cannot map.
    /// </summary>
    public void UnsupportedEnumValue(int value) => _reporter.Report($"Неподдерживаемое значение модуля лицензии '{value}'");
    public void SearchHandleIsInvalid() => _reporter.Report("Операция поиска аппаратных ключей не может быть выполнена");
    /// <summary>
    /// Built by concatenation rather than interpolation; a null operation or message becomes an
    /// empty string.
    /// </summary>
    public void Error(string operation, string message) => _reporter.Report("Ошибка при выполнении операции '" + operation + "': " + message);
    public void DongleNotFound(DongleId dongleId) => _reporter.Report($"Аппаратный ключ '{dongleId}' не найден");
    public void DongleCanNotBeOpened(DongleId dongleId) => _reporter.Report($"Ключ '{dongleId}' не может быть прочитан");
    public void DongleIsAlreadyInUse(DongleId dongleId) => _reporter.Report($"Ключ '{dongleId}' уже используется");
    public void DongleCaptureNotSupportedError(DongleId dongleId) => _reporter.Report($"Ключ '{dongleId}' не поддерживает монопольную работу");
    public void OpenDongleByIdError(DongleId dongleId, Exception exception) => _reporter.Report($"Ошибка при обращении к ключу '{dongleId}': {exception.Message}");
    public void DongleTypeNotSupported(DongleId dongleId, DongleNumber dongleType) => _reporter.Report($"Аппаратный ключ '{dongleId}' имеет тип '{dongleType}' и не поддерживается");
}
