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

        [NonSerialized]
        private static readonly String sFileStoragePath = ItpCommon.Constants.Folders.
            GetHomeFolder(Properties.Settings.Default.WorkingFolder)
                + @"\Accounts\";

        [NonSerialized]
        private WorkingThread            _updatingThread = null;

        [NonSerialized]
        private JustThread _unitOfLogonWork = null;

        private readonly List<AccountItem> _listAccounts = new List<AccountItem>();

        private int _iDefaultLogin = -1;

#endregion

#region Properties

        public void SaveChanges()
        {
            _unitOfLogonWork.Release();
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
            if (_iDefaultLogin == p)
                return;

            _iDefaultLogin = p;

            SaveChanges();
        }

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
            lock (_listAccounts)
            {
                if (GetAccounts().IndexOf(p)>=0)
                    return false;
                GetAccounts().Add(p);
            }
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
            string sFileDirectory = ItpCommon.Constants.Folders.
                GetHomeFolder(Properties.Settings.Default.WorkingFolder)
                + @"\Accounts";

            String sAccountsLocation = ItpCommon.Constants.Folders.
                GetHomeFolder(Properties.Settings.Default.WorkingFolder)
                + @"\Accounts\accounts.bin";

            var b = BinarySerializer.SaveToFile(sAccountsLocation, p);

            if (b)
            { 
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
                p = (AccountsManager)x;
            }
            else
            {
                p = new AccountsManager();
            }

            if (p == null)
                return false;

            AccountItem defaultItem = p._iDefaultLogin >= 0 && p._iDefaultLogin < p._listAccounts.Count
                ? p._listAccounts[p._iDefaultLogin] : null;
            p.GetAccounts().Sort(new AccountNameComparer());
            if (defaultItem != null)
                p._iDefaultLogin = p._listAccounts.IndexOf(defaultItem);

            // start working thread
            p.StartBackgroundSync();

            return true;
        }

        public void StartBackgroundSync()
        {
            if (_unitOfLogonWork == null)
                _unitOfLogonWork = new JustThread();
            if(_updatingThread==null)
                _updatingThread = new WorkingThread();

            _updatingThread.StartWorking(LongThreadLoop);
        }

        private bool IsUpdateStarted()
        {
            if (!_unitOfLogonWork.IsReady())
                return true;

            lock (_listAccounts)
                foreach (var item in _listAccounts)
                {
                    if (item.IsDirty())
                        return true;
                }
            return false;
        }

        private void LongThreadLoop()
        {
            while (WorkingThread.IsActive(_updatingThread, 3000, 1000))
            {
                // wait and listen to a command
                if (!IsUpdateStarted())
                    continue;
                lock (_listAccounts)
                {
                    Save(this);
                    foreach (var item in _listAccounts)
                    {
                        item.SaveIfDirty();
                    }
                }

                _unitOfLogonWork.Stop();
            }
        }

        private sealed class AccountNameComparer : IComparer<AccountItem>
        {
            public int Compare(AccountItem x, AccountItem y)
            {
                return string.Compare(x.GetLogin(), y.GetLogin(), StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion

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
            private readonly String _sUniqueIdentifier = BuildEncryptionKey();

            [NonSerialized]
            private readonly JustThread _informer = new JustThread();
            [NonSerialized]
            private ProjectManager _thisAccProjMngr;

            [NonSerialized]
            private SyncProgressHandler _statusChanged;

            [NonSerialized]
            private SubscriptionResultHandler _remoteProfileIsRegisteredTheProgresses;

            [NonSerialized]
            private StatusHandler _synchronizedTheProgresses;

            [NonSerialized]
            private CompletedHandler _editedTheProgresses;

            [NonSerialized]
            private ProjectsHandler _updatedAllProjInfosChanged;

            [NonSerialized]
            private ProjectChangedHandler _updatedCurrentProjInfo;

            [NonSerialized]
            private ProjectsHandler _transfered;

            [NonSerialized]
            private StartedHandler _loggedIn;

            [NonSerialized]
            private WorkingThread _updatingSSTimeThread;

            [NonSerialized]
            private WorkingThread _updatingAllProjInfoThread;

            [NonSerialized]
            private GlobalSettings _settings;

            private ServiceClientWrapper _serviceLogic;

            private Subscription _subscription;
                                           
            private DateTime _timeLastFullInfoUpdate = new DateTime(1990, 1, 1, 1, 1, 1);

            private readonly string _sAccountName;
            private readonly LoginInfo _accountLogin;
            private readonly DateTime _dtCreationTime;

#endregion

#region Properties

            public void AddSyncProgress(SyncProgressHandler p)
            {
                SyncProgressHandler prev = _statusChanged;
                SyncProgressHandler now;
                do
                {
                    now = prev;
                    SyncProgressHandler current = (SyncProgressHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _statusChanged, current, now);
                } while (prev != now);
            }

            public void RemoveSyncProgress(SyncProgressHandler p)
            {
                SyncProgressHandler prev = _statusChanged;
                SyncProgressHandler now;
                do
                {
                    now = prev;
                    SyncProgressHandler current = (SyncProgressHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _statusChanged, current, now);
                } while (prev != now);
            }

            public void AddSubscriptionResult(SubscriptionResultHandler p)
            {
                SubscriptionResultHandler prev = _remoteProfileIsRegisteredTheProgresses;
                SubscriptionResultHandler now;
                do
                {
                    now = prev;
                    SubscriptionResultHandler current = (SubscriptionResultHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _remoteProfileIsRegisteredTheProgresses, current, now);
                } while (prev != now);
            }

            public void RemoveSubscriptionResult(SubscriptionResultHandler p)
            {
                SubscriptionResultHandler prev = _remoteProfileIsRegisteredTheProgresses;
                SubscriptionResultHandler now;
                do
                {
                    now = prev;
                    SubscriptionResultHandler current = (SubscriptionResultHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _remoteProfileIsRegisteredTheProgresses, current, now);
                } while (prev != now);
            }

            public void AddStatus(StatusHandler p)
            {
                StatusHandler prev = _synchronizedTheProgresses;
                StatusHandler now;
                do
                {
                    now = prev;
                    StatusHandler current = (StatusHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _synchronizedTheProgresses, current, now);
                } while (prev != now);
            }

            public void RemoveStatus(StatusHandler p)
            {
                StatusHandler prev = _synchronizedTheProgresses;
                StatusHandler now;
                do
                {
                    now = prev;
                    StatusHandler current = (StatusHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _synchronizedTheProgresses, current, now);
                } while (prev != now);
            }

            public void AddCompleted(CompletedHandler p)
            {
                CompletedHandler prev = _editedTheProgresses;
                CompletedHandler now;
                do
                {
                    now = prev;
                    CompletedHandler current = (CompletedHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _editedTheProgresses, current, now);
                } while (prev != now);
            }
            public void RemoveCompleted(CompletedHandler p)
            {
                CompletedHandler prev = _editedTheProgresses;
                CompletedHandler now;
                do
                {
                    now = prev;
                    CompletedHandler current = (CompletedHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _editedTheProgresses, current, now);
                } while (prev != now);
            }

            public void AddProjectsAdded(ProjectsHandler p)
            {
                ProjectsHandler prev = _updatedAllProjInfosChanged;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _updatedAllProjInfosChanged, current, now);
                } while (prev != now);
            }

            public void RemoveProjectsAdded(ProjectsHandler p)
            {
                ProjectsHandler prev = _updatedAllProjInfosChanged;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _updatedAllProjInfosChanged, current, now);
                } while (prev != now);
            }

            public void AddProjectChanged(ProjectChangedHandler p)
            {
                ProjectChangedHandler prev = _updatedCurrentProjInfo;
                ProjectChangedHandler now;
                do
                {
                    now = prev;
                    ProjectChangedHandler current = (ProjectChangedHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _updatedCurrentProjInfo, current, now);
                } while (prev != now);
            }

            public void RemoveProjectChanged(ProjectChangedHandler p)
            {
                ProjectChangedHandler prev = _updatedCurrentProjInfo;
                ProjectChangedHandler now;
                do
                {
                    now = prev;
                    ProjectChangedHandler current = (ProjectChangedHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _updatedCurrentProjInfo, current, now);
                } while (prev != now);
            }

            public void AddProjectsUpdated(ProjectsHandler p)
            {
                ProjectsHandler prev = _transfered;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _transfered, current, now);
                } while (prev != now);
            }

            public void RemoveProjectsUpdated(ProjectsHandler p)
            {
                ProjectsHandler prev = _transfered;
                ProjectsHandler now;
                do
                {
                    now = prev;
                    ProjectsHandler current = (ProjectsHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _transfered, current, now);
                } while (prev != now);
            }

            public void AddStarted(StartedHandler p)
            {
                StartedHandler prev = _loggedIn;
                StartedHandler now;
                do
                {
                    now = prev;
                    StartedHandler current = (StartedHandler)System.Delegate.Combine(now, p);
                    prev = Interlocked.CompareExchange(ref _loggedIn, current, now);
                } while (prev != now);
            }

            public void RemoveStarted(StartedHandler p)
            {
                StartedHandler prev = _loggedIn;
                StartedHandler now;
                do
                {
                    now = prev;
                    StartedHandler current = (StartedHandler)System.Delegate.Remove(now, p);
                    prev = Interlocked.CompareExchange(ref _loggedIn, current, now);
                } while (prev != now);
            }

            private DateTime GetTimeLastInfoUpdate()
            {
                return _timeLastFullInfoUpdate;
            }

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
                return _thisAccProjMngr;
            }

            /// <returns>настройки программы</returns>
            public GlobalSettings GetSettings()
            {
                return _settings;
            }

            /// <returns>папка аккаунта</returns>
            public string GetAccountFolder()
            {
                return AccountsManager.sFileStoragePath + @"\" + _sAccountName;
            }

            /// <returns>временная папка аккаунта</returns>
            public string GetAccountTempFolder()
            {
                return ItpCommon.Constants.Folders.GetAccount_Temp(GetAccountFolder());
            }

            public bool IsDirty()
            {
                return !_informer.IsReady();
            }

#endregion

#region Constructors &operators

            public AccountItem()
            { }

            /// <summary>
            ///     Создает новый аккаунт
            /// </summary>
            /// <param name="p">имя</param>
            /// <param name="x">пароль</param>
            public AccountItem(string p, string x)
            {
                _accountLogin = new LoginInfo(p, x);
                _dtCreationTime = DateTime.Now;
                _sAccountName = GetStandarName();

                CheckExistence();
            }

            /// <summary>
            ///     Восстанавливает аккаунт из десериализованного формата
            /// </summary>
            public AccountItem(SerializationInfo p, StreamingContext x)
            {
                RijndaelStringService cs = new RijndaelStringService(RijndaelStringService.KeySize._192, _sUniqueIdentifier);
                int i = 0;
                _sAccountName = cs.Decrypt(p.GetString((++i).ToString()));
                _accountLogin =
                    new LoginInfo
                    {
                        Login = cs.Decrypt(p.GetString((++i).ToString())),
                        Password = cs.Decrypt(p.GetString((++i).ToString()))
                    };

                _dtCreationTime = p.GetDateTime((++i).ToString());
                _timeLastFullInfoUpdate = p.GetDateTime((++i).ToString());
            }
#endregion

#region Implementation of ISerializable

            public void GetObjectData(SerializationInfo p, StreamingContext x)
            {
                RijndaelStringService cs = new RijndaelStringService(RijndaelStringService.KeySize._192, _sUniqueIdentifier);
                int i = 0;
                p.AddValue((++i).ToString(), cs.Encrypt(_sAccountName));
                p.AddValue((++i).ToString(), cs.Encrypt(_accountLogin.Login));
                p.AddValue((++i).ToString(), cs.Encrypt(_accountLogin.Password));
                p.AddValue((++i).ToString(), _dtCreationTime);
                p.AddValue((++i).ToString(), GetTimeLastInfoUpdate());
            }
#endregion

#region Misc.

            /// <returns> Имя папки профиля</returns>
            private string GetStandarName()
            {
                return string.Format("{0}ФайлыАккаунта", _accountLogin.Login);
            }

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
                if (!Directory.Exists(GetAccountFolder()))
                    return false;

                try
                {
                    Directory.Delete(GetAccountFolder(), true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ex.Source);
                    return false;
                }

                return true;
            }
            
            public bool Initialize(GlobalSettings p)
            {
                _settings = p;

                _serviceLogic = new ServiceClientWrapper(p.GetIp(), p.GetRetryCount());

                CheckExistence();

                if (ProjectManager.GetProject(this, out _thisAccProjMngr))
                {
                    return false;
                }
                
                _thisAccProjMngr = new ProjectManager();
                _thisAccProjMngr.USetAccAndFolder(this);
                return true;
            }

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
                if ((DateTime.Now - GetTimeLastInfoUpdate()).TotalHours <= 24)
                    return false;
                return true;
            }

            public void MarkDirty()
            {
                _informer.Release();
            }


            public void SaveIfDirty()
            {
                if (_informer.IsReady())
                    return;
                _informer.Stop();
            }

#endregion

#region Others & Synchronizations

            public void StartSubscriptionCheck(GlobalSettings p)
            {
                _settings = p;
                _serviceLogic = new ServiceClientWrapper(p.GetIp(), p.GetRetryCount());

                if (_updatingSSTimeThread == null)
                    _updatingSSTimeThread = new WorkingThread();
                if(_updatingSSTimeThread.IsActive())
                    return;
                _updatingSSTimeThread.StartWorking(SsTimeUpdate);
            }

            public bool TryUpdate(GlobalSettings p)
            {
                // проверка по расписанию
                if (!IsUpdateDue())
                    return false;
                return HaveAConversationWithService(p);
            }

            public bool ForceUpdate(GlobalSettings p)
            {
                // не проверяем по расписанию
                _timeLastFullInfoUpdate = new DateTime(2000, 1, 1);

                return HaveAConversationWithService(p);
            }

            private bool HaveAConversationWithService(GlobalSettings p)
            {
                _settings = p;
                _serviceLogic = new ServiceClientWrapper(p.GetIp(), p.GetRetryCount());


                if (_updatingAllProjInfoThread == null)
                    _updatingAllProjInfoThread = new WorkingThread();
                if(_updatingAllProjInfoThread.IsActive())
                    return false;
                _updatingAllProjInfoThread.StartWorking(TimerThreadLoop);
                return true;
            }

            public bool StopSubscriptionCheck()
            {
                if (_updatingSSTimeThread == null)
                    return false;
                if (!_updatingSSTimeThread.IsActive())
                    return false;

                _updatingSSTimeThread.Stop();
                return true;
            }

            private void SsTimeUpdate()
            {
                if(_loggedIn!=null)
                    _loggedIn();

                bool fSuccessfullyReg = false;
                string strEx = String.Empty;
                try
                {
                    var l = _serviceLogic.SignTheUserIn(GetLoginInfo());
                    if (l != null)
                    {
                        fSuccessfullyReg = true;
                        _subscription = l;
                    }
                }
                catch (Exception ex)
                {
                    strEx = ex.Message;
                    fSuccessfullyReg = false;
                }

                if (_remoteProfileIsRegisteredTheProgresses != null)
                    _remoteProfileIsRegisteredTheProgresses(fSuccessfullyReg, strEx);
            }

            public void StopSync()
            {
                if (_updatingAllProjInfoThread == null)
                    return;
                if(!_updatingAllProjInfoThread.IsActive())
                    return;

                if (_editedTheProgresses != null)
                    _editedTheProgresses(_updatingAllProjInfoThread.GetName(), null);

                _updatingAllProjInfoThread.Stop();

            }

            private void TimerThreadLoop()
            {
                while (_settings.NowConnectingToService())
                {
                    Thread.Sleep(2000);
                }
                if (_statusChanged!=null) 
                    _statusChanged(_updatingAllProjInfoThread.GetName(), AppAssets.GetConnToServStr(), 2);

                bool fUpdated = UpdateAllProjectInfos(0);

                if (_editedTheProgresses != null) 
                    _editedTheProgresses(_updatingAllProjInfoThread.GetName(), null);

                if (fUpdated)
                    SetTimeLastInfoUpdate(DateTime.Now);
            }

            private bool UpdateAllProjectInfos(int iterator)
            {
                ProjectShortDetails[] serverDetSet;
                bool fIsNewAdded;
                Guid[] ProjIDsArray;
                Guid[] projIdsArrayServ;
                Guid[] missingProjectIds;
                ItProject[] notYetPresentIds;


                try
                {
                    // Получаем перечень проектов с сервера
                    serverDetSet =
                        _serviceLogic.GetAllIProtectableProj(
                            GetProjectManager().GetOwner().GetLoginInfo());
                }
                catch (Exception ex)
                {
                    if (!_updatingAllProjInfoThread.CheckIfSomeoneRequestSuspension())
                        MessageBox.Show(ex.Message, AppAssets.GetInconsistentWorkWithServ());
                    return false;
                }

                // готовим почву для синхронизации
                if (_synchronizedTheProgresses != null) 
                    _synchronizedTheProgresses(AppAssets.GetSynchronizingStr(), ++iterator);
                ProjIDsArray = _thisAccProjMngr.GetProjListAsync().Select(item => item.PublicId).ToArray();
                projIdsArrayServ = serverDetSet.Select(item => item.PublicId).ToArray();

                missingProjectIds = ProjIDsArray.Except(projIdsArrayServ).ToArray();
                notYetPresentIds = _thisAccProjMngr.GetProjListAsync()
                    .Where(item => missingProjectIds.Contains(item.PublicId)).ToArray();

                // Сообщаем о проектах, которых нет на сервере
                if(_updatedAllProjInfosChanged!=null)
                    _updatedAllProjInfosChanged(notYetPresentIds);


                fIsNewAdded = false;

                foreach (var item in serverDetSet)
                {
                    if (UpdateOneProject(item))
                        fIsNewAdded = true;
                }


                if (!fIsNewAdded)
                {
                    if (_synchronizedTheProgresses != null) 
                        _synchronizedTheProgresses(AppAssets.EverythingIsUpToDate(), ++iterator);
                    Thread.Sleep(2000);
                }

                return true;
            }

            private bool UpdateOneProject(ProjectShortDetails localMachProjIdsArray)
            {
                if (_synchronizedTheProgresses != null) 
                    _synchronizedTheProgresses(String.Format(AppAssets.GetSynchroProcStr(), localMachProjIdsArray.ProjectName), 2);

                ItProject p;
                bool fChanges = false;

                if (GetProjectManager().GetOwner().TryGetProject(localMachProjIdsArray.PublicId, out p))
                // Обновляем информацию по проекту
                {
                    fChanges =
                        String.CompareOrdinal(p.GetName(), localMachProjIdsArray.ProjectName) !=0 ||
                        p.GetStatus() != localMachProjIdsArray.Status;

                    p.SetDetails(localMachProjIdsArray);
                    

                    p.TimeLoggedUpdate();

                    if(fChanges)
                        p.GetProjManager().NotifyThatProjectDetailsChanged(p);

                    // уведомляем, если это текущий проект
                    if (GetProjectManager().GetProjectDetails() == p)
                    {
                        if (_updatedCurrentProjInfo!=null) _updatedCurrentProjInfo();

                    }
                }
                else
                {// Перекидываем проект из пуля возможностей 
                    ItProject gotit;
                    if (GetProjectManager().GetPossibleProject(
                        localMachProjIdsArray.ProjectName,
                        localMachProjIdsArray.ProductName,
                        localMachProjIdsArray.PublicId, out gotit))
                    {// если нашли в проектах в пуле возможностей
                        fChanges = true;

                        gotit.SetStatus(localMachProjIdsArray.Status);
                        gotit.SetDetails(localMachProjIdsArray);

                        gotit.GetAccountManageDb().Update(localMachProjIdsArray);
                        gotit.TimeLoggedUpdate();

                        // теперь, когда он стал нормальным проектом, его нужно добавить
                        if(_transfered!=null)
                        {
                            ItProject[] casting = {gotit};
                            _transfered(casting);
                        }
                    }
                }

                GetProjectManager().NotifyThatAccountDetailsChanged();
                return fChanges;
            }

            public bool TryGetProject(Guid p, out ItProject x)
            {
                x = _thisAccProjMngr.GetProjListAsync().SingleOrDefault(item => item.PublicId == p);
                return x != null;
            }
#endregion
        }
    }
}
