/*
 * Class attribute holding a path string and a loadFromRes flag, both set only by the constructor
 * and exposed read-only.
 */
using System;

namespace SYDENOR
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ValueSettingPathMark : System.Attribute
    {
        private string _path;
        private bool   _loadFromRes;

        public string   path { get { return _path; } }
        public bool     loadFromRes {  get { return _loadFromRes; } }

        public ValueSettingPathMark(string path, bool loadFromRes)
        {
            _path = path;
            _loadFromRes = loadFromRes;
        }
    }
}
