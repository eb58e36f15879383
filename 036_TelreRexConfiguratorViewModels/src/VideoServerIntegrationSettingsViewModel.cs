/*
 * Edits a VideoServerIntegrationAdapterSettings model through Catel property mapping.
 * SafeRegionPort and AuthType are written through to the model properties of the same name, while
 * IsIntegrationSettingsSupported is only read from it. All dependencies arrive in one
 * ConstructorArgs bundle. Because validation is not deferred, ValidateFields runs from the start
 * instead of waiting for the first save. The port check delegates to the supplied
 * HttpIviPortChecker, whose message becomes the field error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels
{
    public class VideoServerIntegrationSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Bundles the three dependencies; only the bundle itself is null-checked by the view
        /// model, not its members.
        /// </summary>
        public class ConstructorArgs
        {
            public VideoServerIntegrationAdapterSettings AdapterSettings { get; }
            public HttpIviPortChecker HttpIviPortChecker { get; }

            public CommonIviUserNameSettingViewModel CommonIviUserNameSetting { get; }

            public ConstructorArgs(VideoServerIntegrationAdapterSettings adapterSettings,
                HttpIviPortChecker httpIviPortChecker,
                CommonIviUserNameSettingViewModel commonIviUserNameSetting) {
                AdapterSettings = adapterSettings;
                HttpIviPortChecker = httpIviPortChecker;
                CommonIviUserNameSetting = commonIviUserNameSetting;
            }
        }

        /// <summary>
        /// Used only by ValidateFields, so it must be non-null whenever SafeRegionPort holds a
        /// value.
        /// </summary>
        private readonly HttpIviPortChecker _httpIviPortChecker;

        public VideoServerIntegrationSettingsViewModel(ConstructorArgs args) {
            if (args == null) {
                throw new ArgumentNullException(nameof(args));
            }

            _httpIviPortChecker = args.HttpIviPortChecker;

            Model = args.AdapterSettings;
            // Lists every member of the AuthType enum in declaration order as the choices for the
            // view; nothing here filters them.
            AuthTypePossibleValues = Enum.GetValues(typeof(AuthType)).Cast<AuthType>().ToList();
            // With deferral off, field errors appear as soon as values change instead of after the
            // first save attempt.
            DeferValidationUntilFirstSaveCall = false;

            // The shared user-name view model is exposed as a child property and is not mapped
            // onto Model.
            IviUserNameSettingViewModel = args.CommonIviUserNameSetting;
        }

        public static readonly PropertyData ModelProperty = RegisterProperty<VideoServerIntegrationSettingsViewModel, VideoServerIntegrationAdapterSettings>(x => x.Model);

        [Model(SupportIEditableObject = false)]
        public VideoServerIntegrationAdapterSettings Model {
            get => GetValue<VideoServerIntegrationAdapterSettings>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        public static readonly PropertyData IsIntegrationSettingsSupportedProperty = RegisterProperty<VideoServerIntegrationSettingsViewModel, bool>(x => x.IsIntegrationSettingsSupported);

        /// <summary>
        /// OneWay: the value flows from Model into the view model and is never written back.
        /// </summary>
        [ViewModelToModel(nameof(Model), Mode = ViewModelToModelMode.OneWay)]
        public bool IsIntegrationSettingsSupported => GetValue<bool>(IsIntegrationSettingsSupportedProperty);

        public static readonly PropertyData SafeRegionPortProperty = RegisterProperty<VideoServerIntegrationSettingsViewModel, int?>(x => x.SafeRegionPort);
        [ViewModelToModel(nameof(Model))]
        public int? SafeRegionPort {
            get => GetValue<int?>(SafeRegionPortProperty);
            set => SetValue(SafeRegionPortProperty, value);
        }

        public static readonly PropertyData CommonIviUserNameSettingViewModelProperty = RegisterProperty<VideoServerIntegrationSettingsViewModel, CommonIviUserNameSettingViewModel>(x => x.IviUserNameSettingViewModel);
        public CommonIviUserNameSettingViewModel IviUserNameSettingViewModel {
            get => GetValue<CommonIviUserNameSettingViewModel>(CommonIviUserNameSettingViewModelProperty);
            set => SetValue(CommonIviUserNameSettingViewModelProperty, value);
        }

        public IReadOnlyList<AuthType> AuthTypePossibleValues { get; }

        /// <summary>
        /// The default of NoAuth applies only until the model value is mapped in.
        /// </summary>
        public static readonly PropertyData AuthTypeProperty = RegisterProperty<VideoServerIntegrationSettingsViewModel, AuthType>(x => x.AuthType, () => AuthType.NoAuth);
        [ViewModelToModel(nameof(Model))]
        public AuthType AuthType {
            get => GetValue<AuthType>(AuthTypeProperty);
            set => SetValue(AuthTypeProperty, value);
        }

        protected override void ValidateFields(List<IFieldValidationResult> validationResults) {
            // A null port skips the check, so an empty port is never reported here. Any non-null
            // value the checker refuses adds one error on SafeRegionPortProperty carrying the
            // checker's own message.
            if (SafeRegionPort != null &&
                !_httpIviPortChecker.Check(SafeRegionPort, out string message)) {
                validationResults.Add(FieldValidationResult.CreateError(SafeRegionPortProperty, message));
            }

            // Base validation runs after the port check and appends to the same list.
            base.ValidateFields(validationResults);
        }
    }
}
