/*
 * Recognition setting that carries only a Description label, and this override has no JsonIgnore.
 */
namespace ConfigGUI.Model;

public class NotRecognizedSettings : RecognitionSetting
{
    public override string Description { get; set; } = "Не распознан";
}
