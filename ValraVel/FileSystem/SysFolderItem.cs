/*
 * Captures a directory tree, holding each folder's times, its files as SysFileItem and its
 * subfolders. TryStore and TryStoreAt binary-serialize the tree to a file, TryLoad reads it back,
 * and MoveTo recreates it under another directory. A folder stores only its name plus either a
 * Parent or, at the top, directoryPath, and GetFullPath walks up the chain to build the full path.
 * Load reads the live tree from disk. MoveTo sets the root's directory, relinks every child,
 * deletes any existing target, and writes everything out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ValraVel.FileSystem
{
    /// <summary>
    /// Implement the virtual file system functionality
    /// </summary>
    [Serializable]
    internal sealed class SysFolderItem
    {
        /// <summary>
        /// Parent and the root directory are not serialized. A loaded tree has neither until MoveTo
        /// sets them through SetDirectoryPath.
        /// </summary>
        [NonSerialized]
        public SysFolderItem Parent;
        /// <summary>
        /// The directory that contains this folder. It is set for a root or for a folder built from
        /// a full path, and GetFullPath uses it only at the top of the Parent chain.
        /// </summary>
        [NonSerialized]
        private string directoryPath = null;
        private DateTime m_dtLastWrite;
        private DateTime m_dtLastAccess;
        private DateTime m_dtCreation;
        /// <summary>
        /// The parent-based constructor stores inPath as given. The full-path constructor stores
        /// only the last path segment.
        /// </summary>
        private readonly string m_stFolderName;
        private readonly List<SysFileItem> m_listFiles = new List<SysFileItem>();
        private readonly List<SysFolderItem> m_listFolders = new List<SysFolderItem>();

        public SysFolderItem(SysFolderItem parentDir, string inPath)
        {
            Parent = parentDir;
            m_stFolderName = inPath;
        }

        /// <summary>
        /// "C:\Data\Docs" gives directoryPath "C:\Data" and the name "Docs", with no Parent.
        /// </summary>
        public SysFolderItem(string folderFullPath)
        {
            directoryPath = Path.GetDirectoryName(folderFullPath);
            m_stFolderName = Path.GetFileName(folderFullPath);
        }

        public string GetDirectoryPath()
        {
            return directoryPath;
        }

        /// <summary>
        /// Prepends each ancestor's name, then the topmost folder's directoryPath. For a root
        /// "Docs" in "C:\Out" with a child "Sub", the result is "\Sub", then "\Docs\Sub", then
        /// "C:\Out\Docs\Sub".
        /// </summary>
        public string GetFullPath()
        {
            StringBuilder sb = new StringBuilder();

            sb.Insert(0, "\\" + m_stFolderName);

            SysFolderItem parent = Parent;

            while (parent != null)
            {
                sb.Insert(0, "\\" + parent.m_stFolderName);

                // Stopping here leaves parent on the topmost folder rather than null, so that
                // folder's directoryPath can be used below.
                if (parent.Parent == null)
                    break;

                parent = parent.Parent;
            }

            if (parent != null)
            {
                sb.Insert(0, parent.GetDirectoryPath());
            }
            else
            {
                // With no Parent, this folder is itself the top, and its own directoryPath is
                // used.
                sb.Insert(0, GetDirectoryPath());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only the root calls this, from MoveTo. It points children back at this folder, which
        /// rebuilds the parent links lost in serialization and clears each file's cached path.
        /// </summary>
        private void SetDirectoryPath(string parentDir)
        {
            directoryPath = parentDir;

            foreach (SysFileItem file in m_listFiles)
            {
                file.SetParent(this);
            }

            foreach (SysFolderItem folder in m_listFolders)
            {
                folder.SetParent(this);
            }
        }

        /// <summary>
        /// Recurses down the tree, so every folder and file below ends up linked to its direct
        /// parent.
        /// </summary>
        private void SetParent(SysFolderItem parentDir)
        {
            Parent = parentDir;

            foreach (SysFileItem file in m_listFiles)
            {
                file.SetParent(this);
            }

            foreach (SysFolderItem folder in m_listFolders)
            {
                folder.SetParent(this);
            }
        }

        /// <summary>
        /// Reads this folder's times, then its files, then its subfolders, recursively.
        /// </summary>
        public bool Load()
        {
            m_dtLastWrite = Directory.GetLastWriteTime(GetFullPath());
            m_dtLastAccess = Directory.GetLastAccessTime(GetFullPath());
            m_dtCreation = Directory.GetCreationTime(GetFullPath());

            foreach (string filePath in Directory.GetFiles(GetFullPath()))
            {
                SysFileItem fileItem = new SysFileItem(this, filePath);

                // Files that vanish between listing and loading are left out.
                if (fileItem.Load())
                {
                    m_listFiles.Add(fileItem);
                }
            }

            foreach (string dirPath in Directory.GetDirectories(GetFullPath()))
            {
                // Each subfolder is built from its full path and resolves through its own
                // directoryPath. Its Parent stays null until SetParent links it after a reload.
                SysFolderItem folderItem = new SysFolderItem(dirPath);

                if (folderItem.Load())
                {
                    m_listFolders.Add(folderItem);
                }
            }

            // Returns true in every case. Failing Directory calls surface as exceptions, not as
            // false.
            return true;
        }

        /// <summary>
        /// Writes this folder's subtree to the place GetFullPath now names.
        /// </summary>
        private bool SaveToSys()
        {
            // Returns false only when the folder is missing and cannot be created.
            if ((Directory.Exists(GetFullPath()) == false) && FileHelper.CreateDirectory( GetFullPath(), false ) == false)
                return false;

            foreach (SysFileItem fileItem in m_listFiles)
            {
                fileItem.Save();
            }

            foreach (SysFolderItem folder in m_listFolders)
            {
                folder.SaveToSys();
            }

            // Times are restored last, because writing files and subfolders changes the folder's
            // own times.
            Directory.SetCreationTime(GetFullPath(), m_dtCreation);
            Directory.SetLastWriteTime(GetFullPath(), m_dtLastWrite);
            Directory.SetLastAccessTime(GetFullPath(), m_dtLastAccess);

            return true;
        }

        /// <summary>
        /// The tree is rooted at savePath, so a folder named "Docs" is written to savePath\Docs.
        /// </summary>
        public bool MoveTo(string savePath)
        {
            // This must run first. GetFullPath can only resolve once the root's directory and the
            // child links are set.
            SetDirectoryPath(savePath);

            // Anything already at the target is removed, so the result holds only the captured
            // tree.
            if (Directory.Exists(GetFullPath()))
            {
                // Deleting all recursively
                FileHelper.DeleteDirectory( IntPtr.Zero, GetFullPath(), false, true );
            }

            // If the target cannot be created, nothing is written.
            if (FileHelper.CreateDirectory(GetFullPath(), true) == false)
            {
                return false;
            }

            foreach (SysFileItem fileItem in m_listFiles)
            {
                fileItem.Save();
            }

            foreach (SysFolderItem folderitem in m_listFolders)
            {
                folderitem.SaveToSys();
            }

            return true;
        }

        /// <summary>
        /// The static form takes the output path first and the folder second. The result is
        /// whatever BinarySerializer.SaveToFile reports.
        /// </summary>
        public static bool TryStore(string inPath, SysFolderItem outFolder)
        {
            return BinarySerializer.SaveToFile(inPath, outFolder);
        }

        public bool TryStoreAt(string outPath)
        {
            return TryStore(outPath, this);
        }

        /// <summary>
        /// On failure, outFolder stays null. A loaded tree has no parent links and no root
        /// directory, so MoveTo must run before any path is used.
        /// </summary>
        public static bool TryLoad(string inPath, out SysFolderItem outFolder)
        {
            outFolder = null;

            // If the file holds some other type, the cast below throws InvalidCastException.
            if (false == BinarySerializer.LoadFromFile(inPath, out object item))
                return false;

            // if ok - convert item to SysFolderItem
            outFolder = (SysFolderItem)item;

            return true;
        }
    }
}
