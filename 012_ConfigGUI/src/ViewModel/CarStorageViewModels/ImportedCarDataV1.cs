/*
 * Holds one imported car record with every field kept as an unparsed string.
 */
namespace ConfigGUI.ViewModel.CarStorageViewModels;

public class ImportedCarDataV1
{
    public string CarNo { get; set; }
        
    public string OwnerName { get; set; } 
        
    public string Model { get; set; }
        
    public string Mark { get; set; }
        
    public string Color { get; set; }

    public string Division { get; set; }
}
