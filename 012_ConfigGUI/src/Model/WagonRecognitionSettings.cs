/*
 * Recognition setting that keeps one wagon number in two properties. WagonNumber is the
 * change-notifying property kept out of JSON, and Number is the value that gets serialized.
 */
using ConfigGUI.Services;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

/// <summary>
/// Конфигурация для распознавания номера вагонов
/// </summary>
public class WagonRecognitionSettings : RecognitionSetting
{
    private string _wagonNumber;

    [JsonIgnore]
    public string WagonNumber
    {
        get => _wagonNumber;
        set => RaisePropertyChanged(ref _wagonNumber, value);
    }
    
    /// <inheritdoc />
    [JsonIgnore]
    public override string Description { get; set; } = "Номер";

    public WagonRecognitionSettings() { }

    public WagonRecognitionSettings( string number )
    {
        Number = number;
    }
		
    /// <summary>
    /// Номер вагона
    /// </summary>
    [JsonProperty]
    public string Number { get; private set; }
		
    public void SetWagonNumber( string number )
    {
        // Sets both properties directly, so Number holds the value even when it is blank.
        Number = number;
        WagonNumber = number;
    }
    
    /// <inheritdoc />
    protected override void OnPropertyChanged( string propertyName = null )
    {
        base.OnPropertyChanged( propertyName );

        // A non-blank WagonNumber change is copied into Number. Blank text leaves the saved Number
        // as it was.
        if ( propertyName == nameof( WagonNumber ) )
        {
            if ( !string.IsNullOrWhiteSpace( WagonNumber ) )
            {
                Number = WagonNumber;
            }
        }
    }
}
