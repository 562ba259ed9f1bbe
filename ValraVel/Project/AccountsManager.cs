/*
 * Keeps a list of user accounts, writes it to an accounts.bin file under the working folder, and
 * runs each account's background work against the server. LoadAccounts reads the manager back or
 * creates an empty one. It then sorts accounts by login, keeps the default-account index on the
 * same item and starts a background save loop. Add, Remove and SetDefaultLogin only raise a save
 * request, which that loop later writes while holding a lock on the account list. Each nested
 * AccountItem encrypts its name and credentials when serialized, owns its folders on disk, and
 * runs separate worker threads for subscription sign-in and project sync, reporting through
 * handler fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ValraVel.Bo;
using ValraVel.Bo.Project;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.Serialization;
using ItpCommon.Cripto;

namespace ValraVel.Project
{
    /// <summary>
    ///     Класс для работы с учетными записями
    /// </summary>
    [Serializable]
    public sealed class AccountsManager
    {
        #region Fields

        /// <summary>
        /// Computed once when the type is first used, from the working-folder setting at that
        /// moment; AccountItem.GetAccountFolder builds every account's folder path from it.
        /// </summary>
        [NonSerialized]
        private static readonly String sFileStoragePath = ItpCommon.Constants.Folders.
            GetHomeFolder(Properties.Settings.Default.WorkingFolder)
                + @"\Accounts\";

        /// <summary>
        /// Marked NonSerialized, so after loading from disk it is null until StartBackgroundSave
        /// creates it.
        /// </summary>
        [NonSerialized]
        private WorkingThread            _updatingThread = null;

        /// <summary>
        /// Shared save request between SaveChanges and SaveLoop; like the thread field it starts
        /// null, so StartBackgroundSave must run before any call that reaches SaveChanges.
        /// </summary>
        [NonSerialized]
        private PendingWorkFlag _pendingSave = null;

        /// <summary>
        /// The only persisted state besides the default index; it is also the lock object for Add,
        /// Remove, IsSaveRequested and the save in SaveLoop.
        /// </summary>
        private readonly List<AccountItem> _listAccounts = new List<AccountItem>();

        /// <summary>
        /// Position of the default account inside _listAccounts; -1 means none, and LoadAccounts
        /// remaps it after sorting.
        /// </summary>
        private int _iDefaultLogin = -1;

#endregion

#region Properties

        /// <summary>
        /// Only flags that a save is wanted; the file is written later by SaveLoop on the
        /// background thread.
        /// </summary>
        public void SaveChanges()
        {
            _pendingSave.Release();
        }

        public int GetDefaultLogin()
        {
            return _iDefaultLogin;
        }

        /// <summary>
        ///     Задает аккаунт по умолчанию
        /// </summary>
        /// <param name="p"> номер аккаунта по умолчанию</param>
        public void SetDefaultLogin(int p)
        {
            // Setting the same index again returns early, so no needless save request is queued.
            if (_iDefaultLogin == p)
                return;

            _iDefaultLogin = p;

            SaveChanges();
        }

        /// <summary>
        /// Returns the live list rather than a copy; code that changes it from another thread
        /// should lock on it the way Add and Remove do.
        /// </summary>
        public List<AccountItem> GetAccounts()
        {
            return _listAccounts;
        }

#endregion

        #region Constructors & operators

        public AccountsManager()
        { }
        #endregion

        #region Stuff

        /// <summary>
        ///     Добавляет аккаунт
        /// </summary>
        /// <param name="p">аккаунт</param>
        public bool AddAccount(AccountItem p)
        {
            // AccountItem does not override Equals, so IndexOf matches the same instance and two
            // separate items with one login both get added.
            lock (_listAccounts)
            {
                if (GetAccounts().IndexOf(p)>=0)
                    return false;
                GetAccounts().Add(p);
            }
            // The save is requested outside the lock and only after the list really changed; a
            // duplicate returns false without a save.
            SaveChanges();
            return true;
        } 

        /// <summary>
        ///     Удаляет аккаунт
        /// </summary>
        /// <param name="p">аккаунт</param>
        public bool RemoveAccount(AccountItem p)
        {
            lock (_listAccounts)
            {
                // Removal is by reference as well; _iDefaultLogin is not adjusted here, so it can
                // point at a different account afterwards.
                int index = _listAccounts.IndexOf(p);
                if (index <0)
                    return false;
                GetAccounts().RemoveAt(index);
            }
            SaveChanges();
			return true;
        }

        /// <summary>
        ///     Ищет аккаунт по имени
        /// </summary>
        /// <param name="p">имя</param>
        /// <param name="x">аккаунт</param>
        public bool FindAccount(string p, out AccountItem x)
        {
            x = null;
            // Walks the list without taking the lock and returns the first exact, case-sensitive
            // login match; the sort comparer in contrast ignores case.
            foreach (var acc in GetAccounts())
            {
                if (String.CompareOrdinal(acc.GetLogin(), p) == 0)
                { x = acc; return true; }
            }
            return false;
        }

        /// <summary>
        ///     Сохраняет информацию об аккаунтах
        /// </summary>
        /// <param name="p">экземпляр объекта AccountsManager</param>
        /// <returns>false в случае неудачи</returns>
        static private bool Save(AccountsManager p)
        {
            // The directory and file paths are rebuilt from the setting on each save instead of
            // using sFileStoragePath.
            string sFileDirectory = ItpCommon.Constants.Folders.
                GetHomeFolder(Properties.Settings.Default.WorkingFolder)
                + @"\Accounts";

            String sAccountsLocation = ItpCommon.Constants.Folders.
                GetHomeFolder(Properties.Settings.Default.WorkingFolder)
                + @"\Accounts\accounts.bin";

            // Serializes the whole manager, which pulls in each AccountItem through its
            // GetObjectData.
            var b = BinarySerializer.SaveToFile(sAccountsLocation, p);

            if (b)
            { 
                // Visibility changes through FileHelper happen only when the write succeeded; the
                // identity value it returns is not read here.
                FileHelper.SetDirectoryHidden(sAccountsLocation, false);
                String sIdentity;
                FileHelper.TotalHide(sFileDirectory, sAccountsLocation, out sIdentity);
                FileHelper.SetDirectoryHidden(sFileDirectory, false);
            }
            return b;
        }

        /// <summary>
        ///     Возвращает данные об аккаунтах
        /// </summary>
        /// <param name="p">экземпляр созданного AccountManager</param>
        /// <returns>false в случае неудачи</returns>
        static public bool LoadAccounts(out AccountsManager p)
        {
            object x;
            // загружаем BIN, если он есть
            if (BinarySerializer.LoadFromFile(ItpCommon.Constants.Folders.
                GetHomeFolder(Properties.Settings.Default.WorkingFolder) 
                + @"\Accounts\accounts.bin", out x))
            {
                // A successful load yields whatever object the file holds; the cast throws if the
                // file holds another type.
                p = (AccountsManager)x;
            }
            else
            {
                p = new AccountsManager();
            }

            // Covers a file that loaded successfully but holds null.
            if (p == null)
                return false;

            // The default item is captured before sorting so its index can be found again
            // afterwards. Example: list [bob, Alice] with default 0 (bob) sorts to [Alice, bob],
            // and IndexOf returns 1. An out-of-range index is left as it was.
            AccountItem defaultItem = p._iDefaultLogin >= 0 && p._iDefaultLogin < p._listAccounts.Count
                ? p._listAccounts[p._iDefaultLogin] : null;
            p.GetAccounts().Sort(new AccountNameComparer());
            if (defaultItem != null)
                p._iDefaultLogin = p._listAccounts.IndexOf(defaultItem);

            // start working thread
            p.StartBackgroundSave();

            return true;
        }

        /// <summary>
        /// Creates the flag and thread lazily, so it works both for a freshly constructed manager
        /// and for one whose NonSerialized fields came back null from disk.
        /// </summary>
        public void StartBackgroundSave()
        {
            if (_pendingSave == null)
                _pendingSave = new PendingWorkFlag();
            if(_updatingThread==null)
                _updatingThread = new WorkingThread();

            _updatingThread.StartWorking(SaveLoop);
        }

        /// <summary>
        /// The code treats a non-ready flag as an outstanding save request; failing that, any
        /// account whose own flag is raised also causes a save.
        /// </summary>
        private bool IsSaveRequested()
        {
            if (!_pendingSave.IsReady())
                return true;

            lock (_listAccounts)
                foreach (var item in _listAccounts)
                {
                    if (item.IsDirty())
                        return true;
                }
            return false;
        }

        private void SaveLoop()
        {
            // Each pass is gated by WorkingThread.IsActive with the given timing values; when
            // nothing is requested the loop simply checks again.
            while (WorkingThread.IsActive(_updatingThread, 3000, 1000))
            {
                // wait and listen to a command
                if (!IsSaveRequested())
                    continue;
                // Holding the list lock while writing prevents Add or Remove from changing the
                // list halfway through serialization.
                lock (_listAccounts)
                {
                    Save(this);
                    foreach (var item in _listAccounts)
                    {
                        item.SaveIfDirty();
                    }
                }

                // Cleared after the write, so the next pass finds no request unless a new one was
                // raised.
                _pendingSave.Stop();
            }
        }

        private sealed class AccountNameComparer : IComparer<AccountItem>
        {
            /// <summary>
            /// Case-insensitive ordinal comparison of logins, used only by the sort in
            /// LoadAccounts.
            /// </summary>
            public int Compare(AccountItem x, AccountItem y)
            {
                return string.Compare(x.GetLogin(), y.GetLogin(), StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion

        /// <summary>
        /// Implements ISerializable, so only the values written in GetObjectData are stored. Every
        /// other field, whether marked NonSerialized or not, comes back at its initializer value
        /// after loading.
        /// </summary>
        [Serializable]
        public sealed class AccountItem : ISerializable
        {
            public delegate void SyncProgressHandler(string msg, string state, int fg);
            public delegate void CompletedHandler(string msg, string state);
            public delegate void StatusHandler(string msg, int fg);
            public delegate void ProjectsHandler(ItProject[] newOnes);
            public delegate void ProjectChangedHandler();
            public delegate void StartedHandler();
            public delegate void SubscriptionResultHandler(bool answer, string ex);

            #region Fields

            [NonSerialized]
            private readonly String _sEncryptionKey = BuildEncryptionKey();

            [NonSerialized]
            private readonly PendingWorkFlag _pendingSave = new PendingWorkFlag();
            [NonSerialized]
            private ProjectManager _projectManager;

            [NonSerialized]
            private SyncProgressHandler _syncProgress;

            [NonSerialized]
            private SubscriptionResultHandler _subscriptionResult;

            [NonSerialized]
            private StatusHandler _status;

            [NonSerialized]
            private CompletedHandler _completed;

            [NonSerialized]
            private ProjectsHandler _projectsMissing;

            [NonSerialized]
            private ProjectChangedHandler _projectChanged;

            [NonSerialized]
            private ProjectsHandler _projectsTransferred;

            [NonSerialized]
            private StartedHandler _started;

            [NonSerialized]
            private WorkingThread _subscriptionThread;

            [NonSerialized]
            private WorkingThread _updatingAllProjInfoThread;

            [NonSerialized]
            private GlobalSettings _settings;

            private ServiceClientWrapper _serviceLogic;

            private Subscription _subscription;
                                           
            /// <summary>
            /// The early default date makes IsUpdateDue return true for an account that has never
            /// synced.
            /// </summary>
            private DateTime _timeLastFullInfoUpdate = new DateTime(1990, 1, 1, 1, 1, 1);

            private readonly string _sAccountName;
            private readonly LoginInfo _accountLogin;
            private readonly DateTime _dtCreationTime;

#endregion

#region Properties

            /// <summary>
            /// Lock-free add: combines the handler with a snapshot and publishes the result only if
            /// the field still holds that snapshot; otherwise it retries with the newer value.
            /// Concurrent adds and removes therefore do not overwrite each other.
            /// </summary>
            public void AddSyncProgress(SyncProgressHandler p)
            {
                SyncProgressHandler prev = _syncProgress;
                SyncProgressHandler now;
                do
                {
                    now = prev;
                    SyncProgressHandler current = (SyncProgressHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _syncProgress, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Same retry loop with Delegate.Remove, which drops the last matching entry; removing
            /// a handler that was never added leaves the field unchanged, and removing the only one
            /// leaves it null.
            /// </summary>
            public void RemoveSyncProgress(SyncProgressHandler p)
            {
                SyncProgressHandler prev = _syncProgress;
                SyncProgressHandler now;
                do
                {
                    now = prev;
                    SyncProgressHandler current = (SyncProgressHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _syncProgress, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Subscribers get the sign-in outcome and error text raised at the end of
            /// CheckSubscription.
            /// </summary>
            public void AddSubscriptionResult(SubscriptionResultHandler p)
            {
                SubscriptionResultHandler prev = _subscriptionResult;
                SubscriptionResultHandler now;
                do
                {
                    now = prev;
                    SubscriptionResultHandler current = (SubscriptionResultHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _subscriptionResult, current, now);
                } while (prev != now);
            }

            public void RemoveSubscriptionResult(SubscriptionResultHandler p)
            {
                SubscriptionResultHandler prev = _subscriptionResult;
                SubscriptionResultHandler now;
                do
                {
                    now = prev;
                    SubscriptionResultHandler current = (SubscriptionResultHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _subscriptionResult, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Subscribers receive the status text and counter raised by UpdateAllProjectInfos and
            /// UpdateOneProject.
            /// </summary>
            public void AddStatus(StatusHandler p)
            {
                StatusHandler prev = _status;
                StatusHandler now;
                do
                {
                    now = prev;
                    StatusHandler current = (StatusHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _status, current, now);
                } while (prev != now);
            }

            public void RemoveStatus(StatusHandler p)
            {
                StatusHandler prev = _status;
                StatusHandler now;
                do
                {
                    now = prev;
                    StatusHandler current = (StatusHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _status, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Raised by SyncProjects when a sync pass ends and by StopSync before stopping the
            /// worker.
            /// </summary>
            public void AddCompleted(CompletedHandler p)
            {
                CompletedHandler prev = _completed;
                CompletedHandler now;
                do
                {
                    now = prev;
                    CompletedHandler current = (CompletedHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _completed, current, now);
                } while (prev != now);
            }
            public void RemoveCompleted(CompletedHandler p)
            {
                CompletedHandler prev = _completed;
                CompletedHandler now;
                do
                {
                    now = prev;
                    CompletedHandler current = (CompletedHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _completed, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Receives the local projects that the server list did not contain during a sync pass.
            /// </summary>
            public void AddProjectsMissing(ProjectsHandler p)
            {
                ProjectsHandler prev = _projectsMissing;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _projectsMissing, current, now);
                } while (prev != now);
            }

            public void RemoveProjectsMissing(ProjectsHandler p)
            {
                ProjectsHandler prev = _projectsMissing;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _projectsMissing, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Raised when the server entry being processed is the current project of this account.
            /// </summary>
            public void AddProjectChanged(ProjectChangedHandler p)
            {
                ProjectChangedHandler prev = _projectChanged;
                ProjectChangedHandler now;
                do
                {
                    now = prev;
                    ProjectChangedHandler current = (ProjectChangedHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _projectChanged, current, now);
                } while (prev != now);
            }

            public void RemoveProjectChanged(ProjectChangedHandler p)
            {
                ProjectChangedHandler prev = _projectChanged;
                ProjectChangedHandler now;
                do
                {
                    now = prev;
                    ProjectChangedHandler current = (ProjectChangedHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _projectChanged, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Receives a project moved out of the possible-project pool when the server reports
            /// it.
            /// </summary>
            public void AddProjectsTransferred(ProjectsHandler p)
            {
                ProjectsHandler prev = _projectsTransferred;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _projectsTransferred, current, now);
                } while (prev != now);
            }

            public void RemoveProjectsTransferred(ProjectsHandler p)
            {
                ProjectsHandler prev = _projectsTransferred;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _projectsTransferred, current, now);
                } while (prev != now);
            }

            /// <summary>
            /// Raised first thing in CheckSubscription, before the sign-in call.
            /// </summary>
            public void AddStarted(StartedHandler p)
            {
                StartedHandler prev = _started;
                StartedHandler now;
                do
                {
                    now = prev;
                    StartedHandler current = (StartedHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _started, current, now);
                } while (prev != now);
            }

            public void RemoveStarted(StartedHandler p)
            {
                StartedHandler prev = _started;
                StartedHandler now;
                do
                {
                    now = prev;
                    StartedHandler current = (StartedHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _started, current, now);
                } while (prev != now);
            }

            private DateTime GetTimeLastInfoUpdate()
            {
                return _timeLastFullInfoUpdate;
            }

            /// <summary>
            /// Only a real change to the timestamp marks the account dirty.
            /// </summary>
            private void SetTimeLastInfoUpdate(DateTime p)
            {
                if (_timeLastFullInfoUpdate == p)
                    return;
                _timeLastFullInfoUpdate = p;
                MarkDirty();
            }

            /// <returns>логин и пароль для авторизации в серверной частичке протектора</returns>
            public LoginInfo GetLoginInfo()
            {
                return _accountLogin;
            }

            /// <returns>срок подписки</returns>
            public Subscription GetSubscription()
            {
                return _subscription;
            }


            /// <returns> имя пользователя протектора</returns>
            public string GetLogin()
            {
                return _accountLogin.Login;
            }

            /// <returns> пароль пользователя протектора</returns>
            public string GetPassword()
            {
                return _accountLogin.Password;
            }

            public void SetPassword(string p)
            {
                // Ordinal, case-sensitive comparison, so a password that differs only in letter
                // case still counts as a change and marks the account dirty.
                if (String.CompareOrdinal(_accountLogin.Password, p) != 0)
                {
                    _accountLogin.Password = p;
                    MarkDirty();
                }
            }



            /// <returns>время создания аккаунта</returns>
            public DateTime GetCreatedAt()
            {
                return _dtCreationTime;
            }

            /// <returns>проект для этого аккаунта</returns>
            public ProjectManager GetProjectManager()
            {
                return _projectManager;
            }

            /// <returns>настройки программы</returns>
            public GlobalSettings GetSettings()
            {
                return _settings;
            }

            /// <returns>папка аккаунта</returns>
            public string GetAccountFolder()
            {
                // The folder name was fixed at creation and comes back from the serialized data,
                // not from the current login.
                return AccountsManager.sFileStoragePath + @"\" + _sAccountName;
            }

            /// <returns>временная папка аккаунта</returns>
            public string GetAccountTempFolder()
            {
                return ItpCommon.Constants.Folders.GetAccount_Temp(GetAccountFolder());
            }

            public bool IsDirty()
            {
                return !_pendingSave.IsReady();
            }

#endregion

#region Constructors &operators

            /// <summary>
            /// Parameterless constructor; it leaves the login, name and creation time unset.
            /// </summary>
            public AccountItem()
            { }

            /// <summary>
            ///     Создает новый аккаунт
            /// </summary>
            /// <param name="p">имя</param>
            /// <param name="x">пароль</param>
            public AccountItem(string p, string x)
            {
                // Order matters here: the folder name is built from the login, and CheckExistence
                // builds paths from the folder name.
                _accountLogin = new LoginInfo(p, x);
                _dtCreationTime = DateTime.Now;
                _sAccountName = GetFolderName();

                CheckExistence();
            }

            /// <summary>
            ///     Восстанавливает аккаунт из десериализованного формата
            /// </summary>
            public AccountItem(SerializationInfo p, StreamingContext x)
            {
                RijndaelStringService cs = new RijndaelStringService(RijndaelStringService.KeySize._192, _sEncryptionKey);
                int i = 0;
                // Keys must be read in the order GetObjectData wrote them: "1" name, "2" login,
                // "3" password, "4" creation time, "5" last update. The first three are decrypted
                // with the same key size and key.
                _sAccountName = cs.Decrypt(p.GetString((++i).ToString()));
                _accountLogin =
                    new LoginInfo
                    {
                        Login = cs.Decrypt(p.GetString((++i).ToString())),
                        Password = cs.Decrypt(p.GetString((++i).ToString()))
                    };

                _dtCreationTime = p.GetDateTime((++i).ToString());
                // No other values are read back, so the subscription and service client stay empty
                // until a sign-in or sync sets them.
                _timeLastFullInfoUpdate = p.GetDateTime((++i).ToString());
            }
#endregion

#region Implementation of ISerializable

            /// <summary>
            /// The counter gives numeric string keys starting at "1"; inserting or reordering a
            /// value here shifts every key the reading constructor expects.
            /// </summary>
            public void GetObjectData(SerializationInfo p, StreamingContext x)
            {
                RijndaelStringService cs = new RijndaelStringService(RijndaelStringService.KeySize._192, _sEncryptionKey);
                int i = 0;
                p.AddValue((++i).ToString(), cs.Encrypt(_sAccountName));
                p.AddValue((++i).ToString(), cs.Encrypt(_accountLogin.Login));
                p.AddValue((++i).ToString(), cs.Encrypt(_accountLogin.Password));
                p.AddValue((++i).ToString(), _dtCreationTime);
                // The two dates are stored as plain DateTime values, without encryption.
                p.AddValue((++i).ToString(), GetTimeLastInfoUpdate());
            }
#endregion

#region Misc.

            /// <returns> Имя папки профиля</returns>
            private string GetFolderName()
            {
                // Folder name is the login followed by a fixed suffix.
                return string.Format("{0}ФайлыАккаунта", _accountLogin.Login);
            }

            /// <summary>
            /// Appends each integer of the loop range in order with no separator, so every call
            /// returns the same string. Instances that write and read the data therefore agree on
            /// the key.
            /// </summary>
            public static string BuildEncryptionKey()
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 22; i <= 33; i++)
                {
                    sb.Append(i);
                }
                return sb.ToString();
            }

            public bool DeleteAccountFolder()
            {
                // Returns false when there is nothing to delete.
                if (!Directory.Exists(GetAccountFolder()))
                    return false;

                try
                {
                    // Recursive delete, so the temp subfolder and every file go too; any failure
                    // is shown in a message box and reported as false.
                    Directory.Delete(GetAccountFolder(), true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ex.Source);
                    return false;
                }

                return true;
            }
            
            /// <summary>
            /// Returns false when an existing project manager could be loaded, and true when a new
            /// empty one was created and given this account as owner.
            /// </summary>
            public bool Initialize(GlobalSettings p)
            {
                _settings = p;

                _serviceLogic = new ServiceClientWrapper(p.GetServiceAddress(), p.GetRetryCount());

                CheckExistence();

                if (ProjectManager.TryLoad(this, out _projectManager))
                {
                    return false;
                }
                
                _projectManager = new ProjectManager();
                _projectManager.SetOwner(this);
                return true;
            }

            /// <summary>
            /// Creates the account folder and then its temp folder, each only if missing.
            /// </summary>
            private void CheckExistence()
            {
                string sMngrsDir = this.GetAccountFolder();

                if (!Directory.Exists(sMngrsDir))
                    Directory.CreateDirectory(sMngrsDir);

                sMngrsDir = this.GetAccountTempFolder();

                if (!Directory.Exists(sMngrsDir))
                    Directory.CreateDirectory(sMngrsDir);
            }
            /// <summary>
            ///     Проверяет разрешена ли такая частота обновлений информации об аккаунте
            /// </summary>
            /// <returns>true, если необходимо обновить</returns>
            public bool IsUpdateDue()
            {
                // Exactly 24 hours or less means not due. Example: last update 10:00 yesterday
                // gives 23 hours at 09:00 today (false) and 25 hours at 11:00 (true).
                if ((DateTime.Now - GetTimeLastInfoUpdate()).TotalHours <= 24)
                    return false;
                return true;
            }

            public void MarkDirty()
            {
                // Only raises the flag; the manager's SaveLoop notices it through IsDirty.
                _pendingSave.Release();
            }


            public void SaveIfDirty()
            {
                // Clears the flag when raised; SaveLoop calls this for every account right after
                // writing the accounts file under the list lock.
                if (_pendingSave.IsReady())
                    return;
                _pendingSave.Stop();
            }

#endregion

#region Others & Synchronizations

            /// <summary>
            /// Replaces the settings and service client even when a check is already running; a
            /// running check means no second worker is started.
            /// </summary>
            public void StartSubscriptionCheck(GlobalSettings p)
            {
                _settings = p;
                _serviceLogic = new ServiceClientWrapper(p.GetServiceAddress(), p.GetRetryCount());

                if (_subscriptionThread == null)
                    _subscriptionThread = new WorkingThread();
                if(_subscriptionThread.IsActive())
                    return;
                _subscriptionThread.StartWorking(CheckSubscription);
            }

            public bool TryUpdate(GlobalSettings p)
            {
                // проверка по расписанию
                if (!IsUpdateDue())
                    return false;
                return StartSync(p);
            }

            public bool ForceUpdate(GlobalSettings p)
            {
                // не проверяем по расписанию
                _timeLastFullInfoUpdate = new DateTime(2000, 1, 1);

                return StartSync(p);
            }

            /// <summary>
            /// Returns false without starting a second worker when a sync is already running; true
            /// means a new SyncProjects run was launched.
            /// </summary>
            private bool StartSync(GlobalSettings p)
            {
                _settings = p;
                _serviceLogic = new ServiceClientWrapper(p.GetServiceAddress(), p.GetRetryCount());


                if (_updatingAllProjInfoThread == null)
                    _updatingAllProjInfoThread = new WorkingThread();
                if(_updatingAllProjInfoThread.IsActive())
                    return false;
                _updatingAllProjInfoThread.StartWorking(SyncProjects);
                return true;
            }

            /// <summary>
            /// False when the check was never started or has already finished.
            /// </summary>
            public bool StopSubscriptionCheck()
            {
                if (_subscriptionThread == null)
                    return false;
                if (!_subscriptionThread.IsActive())
                    return false;

                _subscriptionThread.Stop();
                return true;
            }

            private void CheckSubscription()
            {
                if(_started!=null)
                    _started();

                bool fSignedIn = false;
                string strEx = String.Empty;
                try
                {
                    // A null subscription counts as a failed sign-in with an empty message; an
                    // exception also fails and passes its message on.
                    var subscription = _serviceLogic.SignIn(GetLoginInfo());
                    if (subscription != null)
                    {
                        fSignedIn = true;
                        _subscription = subscription;
                    }
                }
                catch (Exception ex)
                {
                    strEx = ex.Message;
                    fSignedIn = false;
                }

                // The result is raised on every path, success or failure.
                if (_subscriptionResult != null)
                    _subscriptionResult(fSignedIn, strEx);
            }

            public void StopSync()
            {
                if (_updatingAllProjInfoThread == null)
                    return;
                if(!_updatingAllProjInfoThread.IsActive())
                    return;

                // Subscribers are told of completion before the worker is asked to stop, with a
                // null state.
                if (_completed != null)
                    _completed(_updatingAllProjInfoThread.GetName(), null);

                _updatingAllProjInfoThread.Stop();

            }

            private void SyncProjects()
            {
                // Polls every two seconds until the settings report that no connection is in
                // progress.
                while (_settings.NowConnectingToService())
                {
                    Thread.Sleep(2000);
                }
                if (_syncProgress!=null) 
                    _syncProgress(_updatingAllProjInfoThread.GetName(), AppAssets.GetConnToServStr(), 2);

                // The counter starts at 0, so the first status gets 1 and the "up to date" status
                // gets 2.
                bool fUpdated = UpdateAllProjectInfos(0);

                // Completion is raised whether the pass succeeded or not; only success moves the
                // last-update time forward.
                if (_completed != null) 
                    _completed(_updatingAllProjInfoThread.GetName(), null);

                if (fUpdated)
                    SetTimeLastInfoUpdate(DateTime.Now);
            }

            private bool UpdateAllProjectInfos(int iterator)
            {
                ProjectShortDetails[] serverDetSet;
                bool fChanged;
                Guid[] localProjIds;
                Guid[] serverProjIds;
                Guid[] missingProjectIds;
                ItProject[] missingProjects;


                // The server list is fetched with the credentials of the project manager's owner,
                // which Initialize sets to this account when it creates a new manager.
                try
                {
                    // Получаем перечень проектов с сервера
                    serverDetSet =
                        _serviceLogic.GetAllIProtectableProj(
                            GetProjectManager().GetOwner().GetLoginInfo());
                }
                catch (Exception ex)
                {
                    // The error is shown only when no stop was requested, so stopping a sync
                    // mid-call stays silent. The false result keeps the last-update time
                    // unchanged.
                    if (!_updatingAllProjInfoThread.IsStopRequested())
                        MessageBox.Show(ex.Message, AppAssets.GetInconsistentWorkWithServ());
                    return false;
                }

                // готовим почву для синхронизации
                if (_status != null) 
                    _status(AppAssets.GetSynchronizingStr(), ++iterator);
                localProjIds = _projectManager.GetProjList().Select(item => item.PublicId).ToArray();
                serverProjIds = serverDetSet.Select(item => item.PublicId).ToArray();

                // Local IDs absent on the server. Example: local {A, B, C} and server {B, C, D}
                // give missing {A}; D is handled per item in UpdateOneProject.
                missingProjectIds = localProjIds.Except(serverProjIds).ToArray();
                missingProjects = _projectManager.GetProjList()
                    .Where(item => missingProjectIds.Contains(item.PublicId)).ToArray();

                // Сообщаем о проектах, которых нет на сервере
                if(_projectsMissing!=null)
                    _projectsMissing(missingProjects);


                fChanged = false;

                // Every server entry is processed even after a change is found, so all local
                // projects get the new details.
                foreach (var item in serverDetSet)
                {
                    if (UpdateOneProject(item))
                        fChanged = true;
                }


                if (!fChanged)
                {
                    if (_status != null) 
                        _status(AppAssets.EverythingIsUpToDate(), ++iterator);
                    Thread.Sleep(2000);
                }

                // Returns true after any completed pass, with or without changes; only a failed
                // server call returns false.
                return true;
            }

            private bool UpdateOneProject(ProjectShortDetails details)
            {
                if (_status != null) 
                    _status(String.Format(AppAssets.GetSynchroProcStr(), details.ProjectName), 2);

                ItProject p;
                bool fChanges = false;

                if (GetProjectManager().GetOwner().TryGetProject(details.PublicId, out p))
                // Обновляем информацию по проекту
                {
                    // A change means a different name (ordinal) or status, checked before
                    // SetDetails overwrites them; other detail fields are copied without counting
                    // as a change.
                    fChanges =
                        String.CompareOrdinal(p.GetName(), details.ProjectName) !=0 ||
                        p.GetStatus() != details.Status;

                    p.SetDetails(details);
                    

                    p.TimeLoggedUpdate();

                    if(fChanges)
                        p.GetProjManager().NotifyThatProjectDetailsChanged(p);

                    // уведомляем, если это текущий проект
                    if (GetProjectManager().GetCurrentProject() == p)
                    {
                        // Raised for the current project even when nothing in it changed.
                        if (_projectChanged!=null) _projectChanged();

                    }
                }
                else
                {// Перекидываем проект из пуля возможностей 
                    ItProject newProject;
                    // A server project unknown locally is looked up in the possible-project pool;
                    // if it is not there either, nothing happens and the entry counts as
                    // unchanged.
                    if (GetProjectManager().GetPossibleProject(
                        details.ProjectName,
                        details.ProductName,
                        details.PublicId, out newProject))
                    {// если нашли в проектах в пуле возможностей
                        fChanges = true;

                        newProject.SetStatus(details.Status);
                        newProject.SetDetails(details);

                        newProject.GetPurchaseLinks().Update(details);
                        newProject.TimeLoggedUpdate();

                        // теперь, когда он стал нормальным проектом, его нужно добавить
                        if(_projectsTransferred!=null)
                        {
                            _projectsTransferred(new[] {newProject});
                        }
                    }
                }

                // Called once per server entry, whether or not anything changed.
                GetProjectManager().NotifyThatAccountDetailsChanged();
                return fChanges;
            }

            public bool TryGetProject(Guid p, out ItProject x)
            {
                // SingleOrDefault throws if two local projects share one PublicId and yields null
                // when none matches.
                x = _projectManager.GetProjList().SingleOrDefault(item => item.PublicId == p);
                return x != null;
            }
#endregion
        }
    }
}
