using System;
using ValraVel.Bo;
using ValraVel.Bo.Project;

namespace ValraVel.Project
{
    /// <summary>
    /// A project of the account, as the service lists it, with its popup settings. It is kept with
    /// the account's other projects by its ProjectManager.
    /// </summary>
    [Serializable]
    public class ItProject
    {
        private readonly Guid _publicId;
        private readonly ProjectSettings _settings = new ProjectSettings();
        private string _name;
        private ProjectStatus _status;
        private DateTime _timeLogged;

        [NonSerialized]
        private ProjectManager _manager;

        public ItProject(ProjectManager manager, string name, Guid publicId)
        {
            _manager = manager;
            _name = name;
            _publicId = publicId;
        }

        public Guid PublicId
        {
            get { return _publicId; }
        }

        public Guid GetProjectId()
        {
            return _publicId;
        }

        public string GetName()
        {
            return _name;
        }

        public ProjectStatus GetStatus()
        {
            return _status;
        }

        public void SetStatus(ProjectStatus p)
        {
            _status = p;
        }

        /// <summary>
        /// Takes the name, status, purchase links and support from the service's details.
        /// </summary>
        public void SetDetails(ProjectShortDetails p)
        {
            _name = p.ProjectName;
            _status = p.Status;
            _settings.Purchases.Update(p);
            _settings.Support.SupportType = p.PopupSupportType;
            _settings.Support.Email = p.SupportEmail;
            _settings.Support.WebPage = p.SupportPage;
        }

        public void TimeLoggedUpdate()
        {
            _timeLogged = DateTime.Now;
        }

        public ProjectManager GetProjManager()
        {
            return _manager;
        }

        internal void SetProjManager(ProjectManager p)
        {
            _manager = p;
        }

        public PurchaseLinks GetPurchaseLinks()
        {
            return _settings.Purchases;
        }

        public ProjectSettings GetSettings()
        {
            return _settings;
        }

        /// <summary>
        /// Keeps the project, with its settings, among the account's saved projects.
        /// </summary>
        public void Save()
        {
            _manager.NotifyThatProjectDetailsChanged(this);
        }
    }
}
