using TelreRex.Client.Controls.TreeView;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// Generalized view of objectMap manager
	/// </summary>
	public interface IObjectMapProvider : ITreeManipulator
	{
		/// <summary>
		/// Distribucion de elementos del mapa
		/// </summary>
		ReadOnlyObservableCollection<ObjectMap> Maps { get; }

		/// <summary>
		/// Refreshes the parent links of folders and maps so the tree hierarchy matches after items
		/// are added, moved or removed.
		/// </summary>
		void UpdateParents();

		/// <summary>
		/// Returns the content of the given folder, as opposed to GetAllContent, which covers the
		/// whole tree.
		/// </summary>
		IList<TreeContent> GetAllContentInFolder(TreeFolder folder);

		/// <summary>
		/// Returns every folder in the tree, not only the top level.
		/// </summary>
		IList<TreeFolder> GetAllFolders();

		/// <summary>
		/// Returns the subfolders found under the searched folder.
		/// </summary>
		IList<TreeFolder> GetAllSubFolders(TreeFolder searchedFolder);

		/// <summary>
		/// Looks up tree content by its identifier string.
		/// </summary>
		TreeContent FindContentByID(string contentID);

		/// <summary>
		/// Delete <see cref="ObjectMap"/> instance
		/// </summary>
		void DeleteObjectMap(ObjectMap removedMap);

		/// <summary>
		/// Add <see cref="ObjectMap"/> instance
		/// </summary>
		void AddObjectMap(ObjectMap addedMap);

		/// <summary>
		/// Create new <see cref="ObjectMap"/> subfolder
		/// </summary>
		void CreateNewFolder();

		/// <summary>
		/// Delete <see cref="TreeFolder"/> instance
		/// </summary>
		void DeleteFolder(TreeFolder removedFolder);

		/// <summary>
		/// Insert missing maps when server was restared
		/// </summary>
		void AddMissingMaps();

		/// <summary>
		/// Check on server for updates
		/// </summary>
		void CheckMaps();

		/// <summary>
		/// Export selected maps and folder from <see cref="ObjectMap"/>
		/// </summary>
		/// <exception cref="System.IO.IOException">An I/O error occurs</exception>
		/// <exception cref="System.UnauthorizedAccessException">The <paramref name="path"/> is read-only</exception>
		/// <exception cref="System.Security.SecurityException">The caller does not have required permission</exception>
		/// <exception cref="System.Runtime.Serialization.SerializationException">An error has occured during serialization, such as if the object graph to be serialized contains a non-serializable object</exception>
		bool TryExportMaps(string path, ObjectMap[] objectMaps, TreeItem[] treeItems);

		/// <summary>
		/// Import maps and folders from local file
		/// </summary>
		bool TryImportMaps(string path);

		/// <summary>
		/// Returns every content item in the tree regardless of folder.
		/// </summary>
		IList<TreeContent> GetAllContent();
	}
}
