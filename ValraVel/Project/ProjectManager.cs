using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ValraVel.Project
{
    /// <summary>
    /// The projects of one account, kept in the account's folder.
    /// </summary>
    [Serializable]
    public class ProjectManager
    {
        private const string ProjectsFileName = "projects.bin";

        private readonly List<ItProject> _projects = new List<ItProject>();

        [NonSerialized]
        private AccountsManager.AccountItem _owner;

        /// <summary>
        /// True when the account's saved projects were loaded; x is then linked to the account.
        /// </summary>
        public static bool TryLoad(AccountsManager.AccountItem p, out ProjectManager x)
        {
            object loaded;
            x = null;
            if (!BinarySerializer.LoadFromFile(Path.Combine(p.GetAccountFolder(), ProjectsFileName), out loaded))
                return false;
            x = (ProjectManager)loaded;
            x.SetOwner(p);
            return true;
        }

        public void SetOwner(AccountsManager.AccountItem p)
        {
            _owner = p;
            foreach (var project in GetProjList())
                project.SetProjManager(this);
        }

        public AccountsManager.AccountItem GetOwner()
        {
            return _owner;
        }

        /// <summary>
        /// A snapshot of the projects, safe to walk while the sync changes them.
        /// </summary>
        public IEnumerable<ItProject> GetProjList()
        {
            lock (_projects)
                return _projects.ToArray();
        }

        /// <summary>
        /// The project the program shows: the first one.
        /// </summary>
        public ItProject GetCurrentProject()
        {
            return GetProjList().FirstOrDefault();
        }

        /// <summary>
        /// Takes a project that the service lists and this account does not have yet.
        /// </summary>
        public bool GetPossibleProject(string name, string productName, Guid publicId, out ItProject x)
        {
            x = new ItProject(this, name, publicId);
            lock (_projects)
                _projects.Add(x);
            return true;
        }

        public void NotifyThatProjectDetailsChanged(ItProject p)
        {
            Save();
        }

        public void NotifyThatAccountDetailsChanged()
        {
            Save();
        }

        private void Save()
        {
            lock (_projects)
                BinarySerializer.SaveToFile(Path.Combine(_owner.GetAccountFolder(), ProjectsFileName), this);
        }
    }
}
