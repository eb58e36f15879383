using System;
using System.Linq;
using System.Runtime.CompilerServices;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// Edits the face recognizer settings of one channel; every property change is written straight
/// into the channel's recognizer settings object, so nothing is copied back on save.
/// </summary>
public class AnalyticsModuleFaceRecognitionViewModel(AnalyticServiceHttp httpService)
    : HttpServiceViewModel<AnalyticsModuleFaceRecognition, DataModel>(httpService)
{
    private ISaveSettingsProvider _saveSettingsProvider;

    /// <summary>
    /// Looked up on every access; throws if the channel has no face recognizer entry, so the
    /// channel must carry one before any property is set.
    /// </summary>
    private FaceRecognizerSettings Detector =>
        (FaceRecognizerSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.FaceRecognizer).Value;

    public ChannelInfo ChannelInfo { get; set; }

    public bool IsFaceEstimatorsSeparateSupported => ServerFeatures.IsFaceEstimatorsSeparateSupported(GetVersion());

    private float _sensitivity;

    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }
    
    private float _threshold;

    public float Threshold
    {
        get => _threshold;
        set => RaisePropertyChanged(ref _threshold, value);
    }
    
    private bool _estimateParameters;

    public bool EstimateParameters
    {
        get => _estimateParameters;
        set => RaisePropertyChanged(ref _estimateParameters, value);
    }
    
    private bool _estimateAge;

    public bool EstimateAge
    {
        get => _estimateAge;
        set => RaisePropertyChanged(ref _estimateAge, value);
    }
    
    private bool _estimateGender;

    public bool EstimateGender
    {
        get => _estimateGender;
        set => RaisePropertyChanged(ref _estimateGender, value);
    }
    
    private bool _estimateEmotions;

    public bool EstimateEmotions
    {
        get => _estimateEmotions;
        set => RaisePropertyChanged(ref _estimateEmotions, value);
    }
    
    private bool _estimateLiveness;

    public bool EstimateLiveness
    {
        get => _estimateLiveness;
        set => RaisePropertyChanged(ref _estimateLiveness, value);
    }
    
    private bool _canLivenessDetection;

    public bool CanLivenessDetection
    {
        get => _canLivenessDetection;
        private set => RaisePropertyChanged(ref _canLivenessDetection, value);
    }
    
    private bool _detectMask;

    public bool DetectMask
    {
        get => _detectMask;
        set => RaisePropertyChanged(ref _detectMask, value);
    }
    
    private bool _canDetectMask;

    public bool CanDetectMask
    {
        get => _canDetectMask;
        private set => RaisePropertyChanged(ref _canDetectMask, value);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        // Parameter must be exactly this tuple; any other shape throws on the cast.
        var parameters =
            ((ChannelInfo ChannelInfo, ISaveSettingsProvider ISaveSettingsProvider, ImageSize ImageSize))Parameter;

        ChannelInfo = parameters.ChannelInfo;
        _saveSettingsProvider = parameters.ISaveSettingsProvider;
        
        // Enabled here because this view has no pending edit mode that must block saving.
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        
        var availabe = Model.Data.ActiveServer.Data.GetAvailableDetectorOptions(ChannelInfo);
        CanLivenessDetection = availabe.Contains(AnalyticsDetectorOption.LivenessDetection);
        CanDetectMask = availabe.Contains(AnalyticsDetectorOption.DetectMask);
        
        Sensitivity = Detector.Sensitivity;
        Threshold = Detector.Threshold;
        
        // EstimateParameters is always loaded; the separate age, gender and emotion flags only
        // when the server's API version supports them, otherwise they stay false.
        EstimateParameters = Detector.EstimateParameters;
        if (IsFaceEstimatorsSeparateSupported)
        {
            EstimateAge = Detector.EstimateAge;
            EstimateGender = Detector.EstimateGender;
            EstimateEmotions = Detector.EstimateEmotions;
        }
        // Liveness and mask are forced off when the server does not offer the option for this
        // channel, even if the stored settings say on.
        EstimateLiveness = Detector.EstimateLiveness && CanLivenessDetection;
        DetectMask = Detector.DetectMask && CanDetectMask;
    }
    
    private Version GetVersion()
    {
        return VersionHelper.GetVersion(Model.Data.ActiveServer.Data.ServerInfo.ApiVersion);
    }
    
    /// <summary>
    /// Runs after the base notification; each setter that changes a value pushes it into the
    /// recognizer settings, so loading in OnParameterInitialized also writes the same values back.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(Threshold):
                Detector.Threshold = Threshold;
                break;
            case nameof(EstimateParameters):
                Detector.EstimateParameters = EstimateParameters;
                break;
            case nameof(EstimateAge):
                Detector.EstimateAge = EstimateAge;
                break;
            case nameof(EstimateGender):
                Detector.EstimateGender = EstimateGender;
                break;
            case nameof(EstimateEmotions):
                Detector.EstimateEmotions = EstimateEmotions;
                break;
            case nameof(EstimateLiveness):
                // Masked again with the capability flag so a stale true can never reach the
                // settings when the option is unavailable.
                Detector.EstimateLiveness = EstimateLiveness && CanLivenessDetection;
                break;
            case nameof(DetectMask):
                Detector.DetectMask = DetectMask && CanDetectMask;
                break;
        }
    }
}
