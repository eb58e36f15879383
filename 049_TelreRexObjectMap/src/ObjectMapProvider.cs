using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using TelreRex.Client.Controls.TreeView;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// The site maps and their tree of folders, kept in the user's settings (with an enterprise
	/// server, on the server): read when created, written before each save of the settings.
	/// </summary>
	public sealed class ObjectMapProvider : IObjectMapProvider, IDisposable
	{
		private const string MapsSectionName = "ObjectMaps";
		private const string TreeSectionName = "ObjectMapsTree";
		private const string MapsEntryName = "maps.xml";
		private const string TreeEntryName = "tree.xml";

		private readonly ObservableCollection<ObjectMap> _maps;

		private ISettingsStorage SettingsStorage { get; }

		public ObjectMapProvider(IUserSettingsStorage settingsStorage)
		{
			SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
			_maps = new ObservableCollection<ObjectMap>(SettingsStorage.Deserialize<ObjectMap[]>(MapsSectionName, () => []));
			Maps = new ReadOnlyObservableCollection<ObjectMap>(_maps);
			TreeItems = new ObservableCollection<TreeItem>(SettingsStorage.Deserialize<TreeItem[]>(TreeSectionName, () => []));
			CheckMaps();
			AddMissingMaps();
			SettingsStorage.BeforeSave += SettingsStorageOnBeforeSave;
		}

		public ReadOnlyObservableCollection<ObjectMap> Maps { get; }

		public ObservableCollection<TreeItem> TreeItems { get; }

		public void UpdateParents()
		{
			foreach (var item in TreeItems)
				item.Parent = null;
			foreach (var folder in GetAllFolders())
				foreach (var item in folder.SubElements)
					item.Parent = folder;
		}

		public IList<TreeContent> GetAllContentInFolder(TreeFolder folder) => TreeItemsManipulator.GetAllContent(folder.SubElements).ToList();

		public IList<TreeFolder> GetAllFolders() => TreeItemsManipulator.GetAllFolder(TreeItems).ToList();

		public IList<TreeFolder> GetAllSubFolders(TreeFolder searchedFolder) => TreeItemsManipulator.GetAllFolder(searchedFolder.SubElements).ToList();

		public IList<TreeContent> GetAllContent() => TreeItemsManipulator.GetAllContent(TreeItems).ToList();

		public TreeContent FindContentByID(string contentID) => GetAllContent().FirstOrDefault(x => x.ContentID == contentID);

		public void AddObjectMap(ObjectMap addedMap) => _maps.Add(addedMap);

		public void DeleteObjectMap(ObjectMap removedMap)
		{
			_maps.Remove(removedMap);
			if (FindContentByID(removedMap.ID) is { } content)
				(content.Parent?.SubElements ?? TreeItems).Remove(content);
		}

		public void CreateNewFolder()
		{
			var names = GetAllFolders().Select(x => x.Name).ToList();
			TreeItems.Add(new TreeFolder(UICommon.UniqueNameHelper.GetUniqueName(names, Client.Localization.Global.Language.NewFolder, "{0} {1}")));
		}

		/// <summary>
		/// The folder goes with everything in it, maps included.
		/// </summary>
		public void DeleteFolder(TreeFolder removedFolder)
		{
			foreach (var content in GetAllContentInFolder(removedFolder))
				if (content.Content is ObjectMap map)
					_maps.Remove(map);
			(removedFolder.Parent?.SubElements ?? TreeItems).Remove(removedFolder);
		}

		/// <summary>
		/// Every map that the tree does not show yet gets a node at the top level.
		/// </summary>
		public void AddMissingMaps()
		{
			var shown = GetAllContent().Select(x => x.ContentID).ToHashSet();
			foreach (var map in _maps.Where(x => !shown.Contains(x.ID)))
				TreeItems.Add(new TreeContent(map.ID, map.Name, map));
		}

		/// <summary>
		/// Joins the tree's nodes to the maps and drops the nodes whose map is gone.
		/// </summary>
		public void CheckMaps()
		{
			UpdateParents();
			foreach (var content in GetAllContent())
			{
				content.Content = _maps.FirstOrDefault(x => x.ID == content.ContentID);
				if (content.Content is null)
					(content.Parent?.SubElements ?? TreeItems).Remove(content);
			}
		}

		public bool TryExportMaps(string path, ObjectMap[] objectMaps, TreeItem[] treeItems)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
				using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
				Write(zip, MapsEntryName, objectMaps);
				// Only the top of each checked branch: its folder carries the rest.
				Write(zip, TreeEntryName, treeItems.Where(x => !treeItems.Contains(x.Parent)).ToArray());
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
				return false;
			}
		}

		/// <summary>
		/// Adds the file's maps that are not here yet, and its folders with them.
		/// </summary>
		public bool TryImportMaps(string path)
		{
			try
			{
				using var zip = ZipFile.OpenRead(path);
				var maps = Read<ObjectMap[]>(zip, MapsEntryName);
				var treeItems = Read<TreeItem[]>(zip, TreeEntryName);
				var known = _maps.Select(x => x.ID).ToHashSet();
				foreach (var map in maps.Where(x => !known.Contains(x.ID)))
					_maps.Add(map);
				var shown = GetAllContent().Select(x => x.ContentID).ToHashSet();
				foreach (var item in treeItems.Where(x => !(x is TreeContent content && shown.Contains(content.ContentID))))
					TreeItems.Add(item);
				CheckMaps();
				AddMissingMaps();
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
				return false;
			}
		}

		private static void Write<T>(ZipArchive zip, string entryName, T value)
		{
			using var stream = zip.CreateEntry(entryName).Open();
			new DataContractSerializer(typeof(T)).WriteObject(stream, value);
		}

		private static T Read<T>(ZipArchive zip, string entryName)
		{
			using var stream = zip.GetEntry(entryName)!.Open();
			return (T)new DataContractSerializer(typeof(T)).ReadObject(stream)!;
		}

		private void SettingsStorageOnBeforeSave(object sender, EventArgs e)
		{
			SettingsStorage.Serialize(_maps.ToArray(), MapsSectionName);
			SettingsStorage.Serialize(TreeItems.ToArray(), TreeSectionName);
		}

		public void Dispose() => SettingsStorage.BeforeSave -= SettingsStorageOnBeforeSave;
	}
}
