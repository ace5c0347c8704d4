/*
 * Static helpers for files and folders: existence checks, creation and deletion, splitting paths
 * into folder, name and extension, listing files under a folder, UTF-8 text reads and writes, and
 * Rijndael encryption of strings to and from Base64. Most methods wrap FileInfo and DirectoryInfo
 * from System.IO, while the name helpers work on the path text alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SYDENOR
{
    public class SFileUtils
    {
        public static DirectoryInfo OpenDirectory(string path)
        {
            return new DirectoryInfo(path);
        }

        /// <summary>
        /// Returns false and leaves an existing folder alone unless forceCreate is set.
        /// DirectoryInfo.Create also builds any missing parent folders.
        /// </summary>
        public static bool CreateDirectory(string path, bool forceCreate = false)
        {
            var dir = new DirectoryInfo(path);
            if ( !forceCreate && dir.Exists )
            {
                return false;
            }

            dir.Create();
            return true;
        }

        public static DirectoryInfo OpenResourceDirectory(string path)
        {
            // The path is relative, so it resolves against the current working directory.
            return new DirectoryInfo("Assets/Resources/" + path);
        }

        public static FileInfo OpenFile(string path)
        {
            return new FileInfo(path);
        }

        public static bool FileExists(string path)
        {
            var file = OpenFile(path);
            return file.Exists;
        }

        public static void DeleteFile(string path)
        {
            var file = OpenFile(path);
            if ( file != null )
            {
                file.Delete();
            }
        }

        public static bool DirectoryExists(string path)
        {
            var dir = OpenDirectory(path);
            return dir.Exists;
        }

        //string
        public static string GetParentDirectoryFullName(FileInfo fileInfo)
        {
            // Cuts off the file name and the separator before it, then drops everything before the
            // Assets segment. Example: C:\Proj\Assets\Data\a.asset gives C:\Proj\Assets\Data and
            // then Assets\Data. Without an Assets segment, the full folder path is returned.
            var fullName = fileInfo.FullName;
            var subStrLength = fullName.Length - fileInfo.Name.Length - 1;
            var resultStr = fullName.Substring(0, subStrLength);
            var assetIndex = resultStr.IndexOf("/Assets");
            if ( assetIndex < 0 )
            {
                assetIndex = resultStr.IndexOf("\\Assets");
            }
            if ( assetIndex > 0 )
            {
                resultStr = resultStr.Substring(assetIndex + 1, resultStr.Length - assetIndex - 1);
            }

            return resultStr;
        }

        public static string GetParentDirectoryFullName(string fullPath)
        {
            return GetParentDirectoryFullName(new FileInfo(fullPath));
        }

        public static string GetParentDirectoryName(FileInfo fileInfo)
        {
            var fullName = fileInfo.FullName;
            var subStrLength = fullName.Length - fileInfo.Name.Length - 1;
            var resultStr = fullName.Substring(0, subStrLength);

            // Keeps only the last folder name: .../Data/a.asset gives Data.
            var assetIndex = resultStr.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar }) + 1;
            resultStr = resultStr.Substring(assetIndex, resultStr.Length - assetIndex);
            return resultStr;
        }

        public static string GetParentDirectoryName(string fullPath)
        {
            return GetParentDirectoryName(new FileInfo(fullPath));
        }

        //default false
        public static string[] GetAllPathInFolder(string folderPath, Func<string, bool> filter = null, bool recurse = false)
        {
            // Lists files and skips any whose name ends in meta. The filter receives the text
            // between the first and second dot, so hero.prefab passes prefab and a.b.asset passes
            // b. Names without a dot skip the filter and are kept.
            var dirInfo = new DirectoryInfo(folderPath);
            var files = dirInfo.GetFiles();
            var numFiles = files.Length;
            List<string> tempFileNames = new List<string>();

            for ( int index = 0; index < numFiles; index++ )
            {
                var fileName = files[index].Name;
                var subName = fileName.Split(".".ToCharArray());

                //remove "meta"
                if ( fileName.EndsWith("meta") )
                {
                    continue;
                }

                if ( filter != null && subName.Length > 1 && subName.Length >= 1 )
                {
                    var head = subName[1];
                    if ( !filter(head) )
                    {
                        continue;
                    }
                }

                // Top-level entries join folderPath as given, while entries from subfolders start
                // from the subfolder's full path.
                var filePath = folderPath + Path.DirectorySeparatorChar + fileName;
                tempFileNames.Add(filePath);
            }

            // Each folder's own files come before the files of its subfolders.
            if ( recurse )
            {
                var subDirs = dirInfo.GetDirectories();
                if ( subDirs != null )
                {
                    foreach ( var subDir in subDirs )
                    {
                        var subFileNames = GetAllPathInFolder(subDir.FullName, filter, recurse);
                        tempFileNames.AddRange(subFileNames);
                    }
                }
            }

            return tempFileNames.ToArray();
        }

        public static string GetFileNameWithPurePath(string path)
        {
            // Example: Assets/a/b.prefab gives b.
            return GetFileName(GetPurePath(path));
        }

        public static string GetPurePath(string path)
        {
            // Removes everything from the last dot: Assets/a/b.prefab gives Assets/a/b. A path
            // with no dot is returned unchanged.
            var reverseIndex = path.LastIndexOf(".");
            if ( reverseIndex < 0 )
            {
                return path;
            }
            path = path.Substring(0, reverseIndex);
            return path;
        }

        public static string GetFileName(string path)
        {
            // Uses the last forward slash and falls back to the last backslash only when there is
            // none. With neither, the index is -1 and the whole string is returned.
            var reverseIndex = path.LastIndexOf('/');
            if ( reverseIndex < 0 )
            {
                reverseIndex = path.LastIndexOf('\\');
            }
            path = path.Substring(reverseIndex + 1);
            return path;
        }

        public static char DirectorySeparator => Path.DirectorySeparatorChar;

        //转换为对应平台的路径, 非windows系统都是'/'
        public static string ReplaceSeparator(string path)
        {
            return path.Replace('/', DirectorySeparator);
        }

        public static string GetProjectPath()
        {
            var path = Application.dataPath;
            int length = path.Length;

            // In the editor Application.dataPath ends in the six characters Assets, so removing
            // them leaves the project folder with its trailing slash.
            return path.Substring(0, length - 6);
        }

        public static void WriteStringToFile(string path, string stringInfo)
        {
            // File.Create overwrites an existing file, and Encoding.UTF8.GetBytes adds no
            // byte-order mark.
            using ( var file = File.Create(path) )
            {
                byte[] data = Encoding.UTF8.GetBytes(stringInfo);
                file.Write(data, 0, data.Length);
                file.Close();
            }
        }

        /// <summary>
        /// The key is the UTF-8 bytes of pKey, so it must encode to 16, 24 or 32 bytes or setting
        /// Key throws. ECB mode takes no IV, PKCS7 pads the text to whole 16-byte blocks, and the
        /// result is returned as Base64 text.
        /// </summary>
        public static string RijndaelEncrypt(string pString, string pKey)
        {
            //密钥
            byte[] keyArray = UTF8Encoding.UTF8.GetBytes(pKey);
            //待加密明文
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(pString);

            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = rDel.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Reverses RijndaelEncrypt: it decodes the Base64, decrypts with the same key rules and
        /// reads the bytes as UTF-8. Text that is not valid Base64 throws FormatException.
        /// </summary>
        public static string RijndaelDecrypt(string pString, string pKey)
        {
            //解密密钥
            byte[] keyArray = UTF8Encoding.UTF8.GetBytes(pKey);
            //待解密密文
            byte[] toEncryptArray = Convert.FromBase64String(pString);

            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = rDel.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

        public static string ReadStringFromFile(string path)
        {
            using ( StreamReader reader = File.OpenText(path) )
            {
                var value = reader.ReadToEnd();
                reader.Close();
                return value;
            }
        }

    }
}
