/*
 * Stores, as a Unity asset, the settings for collecting data (source kind, folder, recursion, load
 * mode, filters) next to three result arrays of ScriptableObjects, GameObjects and path strings.
 * The _targetDataType setting decides which array Count reports. Callers then read entries by
 * index through the accessor that matches that array.
 */
using UnityEngine;
using System.IO;

namespace SYDENOR
{
    [CreateAssetMenu(menuName = "SF/DataList")]
    public class SDataList : ScriptableObject
    {
        public enum DataType
        {
            Assets,
            Resources,
            None,
            _GameAssets
        }
        /// <summary>
        /// Name and Path both use the _paths array, so Count gives its length for either of them.
        /// </summary>
        public enum TargetDataType
        {
            ScriptableObject,
            GameObject,
            Name,
            Path
        }
        public enum DataLoadType
        {
            Auto,
            Manual,
        }

        [SerializeField]
        private DataType _dataType;
        [SerializeField]
        private TargetDataType _targetDataType;

        [SerializeField]
        private string _folderPath;
        [SerializeField]
        private bool _recurse;
        [SerializeField]
        private DataLoadType _loadType;
        [SerializeField]
        private string[] _filter;
        [SerializeField]
        private string[] _prefixFilter;

        [SerializeField]
        private ScriptableObject[] _objects;
        [SerializeField]
        private GameObject[] _gameObjects;
        [SerializeField]
        private string[] _paths;

        [SerializeField]
        private bool _debug = false;

        /// <summary>
        /// Handle assets attached to this list; each one exposes a virtual OnHandleDataList that
        /// takes an SDataList.
        /// </summary>
        [SerializeField]
        public SDataListHandle[] _handles;

        public string FolderPath => _folderPath;

        /// <summary>
        /// Null arrays count as zero, and so does any target type outside the switch.
        /// </summary>
        public int Count
        {
            get
            {
                switch ( _targetDataType )
                {
                    case TargetDataType.GameObject:
                        return _gameObjects != null ? _gameObjects.Length : 0;
                    case TargetDataType.ScriptableObject:
                        return _objects != null ? _objects.Length : 0;
                    case TargetDataType.Name:
                    case TargetDataType.Path:
                        return _paths != null ? _paths.Length : 0;
                }

                return 0;
            }
        }

        /// <summary>
        /// Indexes _objects directly, so an index outside 0..Count-1 throws, and an entry that is
        /// not a T throws InvalidCastException. Count only matches this array when the target type
        /// is ScriptableObject.
        /// </summary>
        public T Get<T>(int index) where T : ScriptableObject
        {
            return (T)_objects[index];
        }

        public GameObject GetGameObject(int index)
        {
            return _gameObjects[index];
        }

        public string GetPath(int index)
        {
            return _paths[index];
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its entries changes this
        /// asset's data.
        /// </summary>
        public string[] getSrcPaths()
        {
            return _paths;
        }
    }
}
