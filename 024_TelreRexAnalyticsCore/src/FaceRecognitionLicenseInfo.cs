using JetBrains.Annotations;
using System.Diagnostics;

namespace TelreRex.Analytics.Core
{
    public class FaceRecognitionLicenseInfo
    {
        /// <summary>
        /// Hidden from the debugger so that inspecting this object shows only the forwarding
        /// members below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IFaceLicenseStatus _licenseStatus;

        /// <summary>
        /// NotNull is only an analysis annotation; a null status is accepted here and fails on the
        /// first member read.
        /// </summary>
        public FaceRecognitionLicenseInfo([NotNull] IFaceLicenseStatus licenseStatus)
        {
            // Only the reference is stored, so every member queries the status on each call
            // instead of a snapshot.
            _licenseStatus = licenseStatus;
        }

        /// <summary>
        /// Кол-во лиц в базе 
        /// </summary>
        public int? MaxPersons => _licenseStatus.MaximumIndexSize;

        /// <summary>
        /// Истекла ли лицензия
        /// </summary> 
        public bool IsLicenseExpired => _licenseStatus.IsLicenseExpired;


        /// <summary>
        /// Модуль определения возраста
        /// </summary>
        public ILicenseCounterState AgeEstimator => _licenseStatus.AgeEstimator;

        /// <summary>
        /// Модуль определения пола
        /// </summary>
        public ILicenseCounterState GenderEstimator =>_licenseStatus.GenderEstimator;

        /// <summary>
        /// Модуль определения эмоций
        /// </summary>
        public ILicenseCounterState EmotionsEstimator => _licenseStatus.EmotionsEstimator;

        /// <summary>
        /// Лицензированный детектор на основе процессора
        /// </summary>
        public ILicenseCounterState ProcessorDetector => _licenseStatus.ProcessorDetector;


        /// <summary>
        /// получить текущее число лицензии по имени
        /// </summary>
        public int? GetLicenseCurrentValue(string name) => _licenseStatus.GetLicenseCurrentValue(name);

        /// <summary>
        /// получить максимальное кол-во устройств лицензии
        /// </summary>
        public int? GetLicenseMaxValue(string name) => _licenseStatus.GetLicenseMaxValue(name);

        /// <summary>
        /// Forwards on every call, so the answer follows the current status.
        /// </summary>
        public bool HasVerificationModule()
        {
            return _licenseStatus.HasVerificationModule();
        }
    }
}
