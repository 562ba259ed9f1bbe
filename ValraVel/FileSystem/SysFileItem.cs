/*
 * Holds one file's bytes and its creation, write and access times, so a folder tree can be
 * captured and written back later. Load reads from FullPath, and Save writes the buffer and then
 * restores the times. FullPath is built from the parent folder's path and cached until SetParent
 * clears it. The parent link is not serialized, so SetParent must run after deserialization before
 * FullPath or Save is used.
 */
using System;
using System.IO;

namespace ValraVel.FileSystem
{
    /// <summary>
    /// Represent file system item for .NET virtual file system
    /// </summary>
    [Serializable]
    internal sealed class SysFileItem
    {
        /// <summary>
        /// Neither the parent link nor the cached path survives serialization. Both are null until
        /// SetParent supplies the parent and the next FullPath call rebuilds the path.
        /// </summary>
        [NonSerialized]
        private SysFolderItem parentFolder;
        [NonSerialized]
        private string fullPath = null;
        private byte[] m_buffer = null;
        private DateTime m_dtLastWrite;
        private DateTime m_dtLastAccess;
        private DateTime m_dtCreation;
        /// <summary>
        /// Only the file name, with no directory part; the directory always comes from the parent.
        /// </summary>
        private readonly string m_stFilename;

        public SysFileItem(SysFolderItem parentDir, string inPath)
        {
            parentFolder = parentDir;
            m_stFilename = Path.GetFileName(inPath);
        }

        /// <summary>
        /// Clearing the cache makes the next FullPath call rebuild the path under the new parent.
        /// </summary>
        public void SetParent(SysFolderItem parent)
        {
            parentFolder = parent;
            fullPath = null;
        }

        public string FullPath()
        {
            if (fullPath == null)
            {
                // A folder path of C:\Data\Docs and the file a.txt give C:\Data\Docs\a.txt.
                fullPath = parentFolder.GetFullPath() + "\\" + m_stFilename;
            }

            return fullPath;
        }

        public bool Load()
        {
            if (FullPath() == null)
                return false;

            // A missing file returns false, and SysFolderItem.Load then leaves it out of the tree.
            if (!File.Exists(FullPath()))
                return false;

            // The times are read before the file is opened, so they are the values on disk when
            // the tree was captured.
            m_dtCreation = File.GetCreationTime(FullPath());
            m_dtLastWrite = File.GetLastWriteTime(FullPath());
            m_dtLastAccess = File.GetLastAccessTime(FullPath());

            // FileShare.None makes the open fail with an exception if another handle already has
            // the file open in a conflicting way.
            using (FileStream fs = File.Open(FullPath(), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // The whole file is buffered in memory. The cast to int limits the supported size
                // to int.MaxValue bytes.
                m_buffer = new byte[fs.Length];
                fs.Read(m_buffer, 0, (int)fs.Length);
            }

            return true;
        }

        public bool Save()
        {
            // An item that never loaded has no buffer and is not written.
            if (m_buffer == null)
                return false;

            using (FileStream fs = File.Open(FullPath(), FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                // OpenOrCreate keeps the existing content, so the file is truncated first. Without
                // that, a shorter buffer would leave old trailing bytes.
                fs.SetLength(0);
                fs.Write(m_buffer, 0, m_buffer.Length);
            }

            // The times are set after writing, because the write itself updates the last-write
            // time.
            File.SetCreationTime(FullPath(), m_dtCreation);
            File.SetLastWriteTime(FullPath(), m_dtLastWrite);
            File.SetLastAccessTime(FullPath(), m_dtLastAccess);

            return true;
        }
    }
}
