/*
 * Read-only list of strings edited as a Unity asset and exposed through an indexer and a count.
 */
namespace SYDENOR
{
    using UnityEngine;

    [CreateAssetMenu( menuName = "SF/General/StringListAsset" )]
    public class StringListAsset : ScriptableObject
    {
        [SerializeField] string[] _stringList;

        public string this[ int index ]
        {
            // Indexes the serialized array directly, so an out-of-range index or a missing array
            // throws.
            get { return _stringList[ index ]; }
        }

        public int Length
        {
            get 
            {
                // A null array reports 0, so a loop bounded by Length never reaches the indexer.
                if ( _stringList == null ) 
                {
                    return 0;
                }
                return _stringList.Length;
            }
        }
    }
}
