/*
 * Recognition setting that carries only a Description label, and this override has no JsonIgnore.
 */
namespace ConfigGUI.Model;

public class FakeFaceDetectedSettings : RecognitionSetting
{
    public override string Description { get; set; } = "Фальшивое лицо";
}
