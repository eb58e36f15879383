using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
    /// <summary>
    /// Виджет карты объекта: выбранная карта, вид, размер карточек, раскрытые папки дерева карт
    /// </summary>
    [DataContract(Namespace = "", Name = "ObjectMapWidget")]
    public class ObjectMapWidget : Widget
    {
        private WidgetDescriptor _descriptor = new ObjectMapWidgetDescriptor();

        [DataMember(Name = "SelectedMapID")]
        private string _selectedMapID;

        [DataMember(Name = "ViewMode")]
        private ObjectMapViewMode _viewMode;

        [DataMember(Name = "CardSize")]
        private double _cardSize = 150;

        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = 250;

        [DataMember(Name = "ExpandedFoldersID")]
        private ObservableCollection<string> _expandedFoldersID = new();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _descriptor = new ObjectMapWidgetDescriptor();
            _expandedFoldersID ??= new ObservableCollection<string>();
        }

        public override WidgetDescriptor Descriptor => _descriptor;

        public string SelectedMapID
        {
            get => _selectedMapID;
            set => SetProperty(ref _selectedMapID, value);
        }

        public ObjectMapViewMode ViewMode
        {
            get => _viewMode;
            set => SetProperty(ref _viewMode, value);
        }

        public double CardSize
        {
            get => _cardSize;
            set => SetProperty(ref _cardSize, value);
        }

        /// <summary>
        /// Width of the editor's list of cameras and pins.
        /// </summary>
        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set => SetProperty(ref _deviceListWidth, value);
        }

        public ObservableCollection<string> ExpandedFoldersID => _expandedFoldersID;

        public void SaveExpandedFolder(string folderID)
        {
            if (!_expandedFoldersID.Contains(folderID))
                _expandedFoldersID.Add(folderID);
        }

        public void RemoveExpandedFolder(string folderID) => _expandedFoldersID.Remove(folderID);

        /// <summary>
        /// Forgets the folders and the selected map that the maps no longer have.
        /// </summary>
        public void CheckMaps(IObjectMapProvider objectMapProvider)
        {
            var folderIDs = objectMapProvider.GetAllFolders().Select(x => x.ID).ToHashSet();
            foreach (var id in _expandedFoldersID.Where(id => !folderIDs.Contains(id)).ToList())
                _expandedFoldersID.Remove(id);

            if (SelectedMapID != null && objectMapProvider.FindContentByID(SelectedMapID) is null)
                SelectedMapID = null;
        }
    }
}
