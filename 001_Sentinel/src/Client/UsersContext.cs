/*
 * Tracks which users are logged in, which one is current, the current patient and the set of
 * projects, and raises events whenever any of these change. Login and Logout keep the logged-in
 * set and pick the current user. Changing the current user first empties the project set, so a
 * removed event fires for each old project before CurrentUserChanged is raised.
 * RefreshCurrentProjets compares a new project list with the stored one by ProjectName and raises
 * one added or removed event for each difference.
 */
using dk.dalvilix.sentinel.Models.SentinelSchema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Client
{
    /// <summary>
    /// Carries only the kind of change; the generic subclass adds the object that changed.
    /// </summary>
    public class ChangedEventArgs : EventArgs
    {
        public ChangeTypes ChangeType { get; private set; }

        public ChangedEventArgs(ChangeTypes changetype)
        {
            ChangeType = changetype;
        }
    }

    public class ChangedEventArgs<T> : ChangedEventArgs
    {
        public T Obj { get; private set; }

        public ChangedEventArgs(T obj, ChangeTypes changetype)
            : base(changetype)
        {
            Obj = obj;
        }
    }
    

    public class UsersContext
    {
        public event EventHandler CurrentUserChanged;

        public event ChangeEventHandler<User> UserLoggedinChanged;

        public event ChangeEventHandler<SentinelProjectType> ProjectChanged;

        public event EventHandler CurrentPatientChanged;

        /// <summary>
        /// User equality and hashing are based on its "Ydernr Init" text, so two User instances
        /// with the same values count as one entry here.
        /// </summary>
        private HashSet<User> _UsersLoggedIn { get; set; }

        /// <summary>
        /// Keyed by ProjectName, so a project is identified only by its name.
        /// </summary>
        private Dictionary<String, SentinelProjectType> _CurrentProjects { get; set; }

        private User _CurrentUser = null;
        public User CurrentUser
        {
            get
            {
                return _CurrentUser;
            }
            set
            {
                // User's == compares the Ydernr and Init text, so assigning an equal but separate
                // User instance changes nothing and raises no events.
                if (value != _CurrentUser)
                {
                    RemoveAllCurrentProjects();
                    _CurrentUser = value;
                    OnCurrentUserChanged();
                }
            }
        }


        private string _CurrentPatient = null;
        public string CurrentPatient
        {
            get
            {
                return _CurrentPatient;
            }
            set
            {
                if (value != _CurrentPatient)
                {
                    _CurrentPatient = value;
                    OnCurrentPatientChanged();
                }
            }
        }
        private void OnCurrentPatientChanged()
        {
            // Both change events pass null as their EventArgs, so handlers must re-read the
            // property.
            if (CurrentPatientChanged != null)
                CurrentPatientChanged(this, null);
        }

        private void OnCurrentUserChanged()
        {
            if (CurrentUserChanged != null)
                CurrentUserChanged(this, null);
        }

        public void RefreshCurrentProjets(List<SentinelProjectType> newprojects)
        {

            // ToDictionary throws if two projects share a ProjectName, and it does so before any
            // project is added or removed.
            Dictionary<string, SentinelProjectType> newcurrentprojects = newprojects.ToDictionary(p => p.ProjectName);

            // Example: stored {A, B}, new [B, C] gives adds [C] and removes [A]; C's added event
            // is raised before A's removed event.
            var addprojects = newprojects.Where(p => !_CurrentProjects.ContainsKey(p.ProjectName)).ToList();
            var removeprojects = _CurrentProjects.Values.ToList().Where(p => !newcurrentprojects.ContainsKey(p.ProjectName)).ToList();

            foreach (var project in addprojects)
                AddProject(project);

            foreach (var project in removeprojects)
                RemoveProject(project);
        }

        private void RemoveAllCurrentProjects()
        {
            // An empty list makes every stored project a removal, so each one raises a removed
            // event.
            RefreshCurrentProjets(new List<SentinelProjectType>());
        }

        private void RemoveProject(String projectname)
        {
            if (_CurrentProjects.ContainsKey(projectname))
            {
                var project = _CurrentProjects[projectname];
                _CurrentProjects.Remove(projectname);
                OnProjectChanged(project, ChangeTypes.removed);
            }
        }

        private void AddProject(SentinelProjectType project)
        {
            if (!_CurrentProjects.ContainsKey(project.ProjectName))
            {
                _CurrentProjects.Add(project.ProjectName, project);
                OnProjectChanged(project, ChangeTypes.added);
                
            }
        }

        private void OnProjectChanged(SentinelProjectType project, ChangeTypes projectChangesType)
        {
            if (ProjectChanged != null)
                ProjectChanged(this, new ChangedEventArgs<SentinelProjectType>(project, projectChangesType));
        }

        private void RemoveProject(SentinelProjectType project)
        {
            if (_CurrentProjects.ContainsKey(project.ProjectName))
            {
                _CurrentProjects.Remove(project.ProjectName);
                OnProjectChanged(project, ChangeTypes.removed);
            }
        }


        public UsersContext()
        {
            _UsersLoggedIn = new HashSet<User>();
            _CurrentProjects = new Dictionary<string, SentinelProjectType>();
        }

        public void Login(User user)
        {
            if (!_UsersLoggedIn.Contains(user))
            {
                // The logged-in event fires before the current user is set, and the first user to
                // log in becomes current.
                _UsersLoggedIn.Add(user);
                OnUserLoggedInChanged(user, ChangeTypes.added);
                if (CurrentUser == null)
                    CurrentUser = user;
            }
        }


        private void OnUserLoggedInChanged(User user, ChangeTypes userChangeType)
        {
            if (UserLoggedinChanged != null)
                UserLoggedinChanged(this, new ChangedEventArgs<User>(user, userChangeType));
        }

        public void Logout(User user)
        {
            if (_UsersLoggedIn.Contains(user))
            {
                _UsersLoggedIn.Remove(user);
                OnUserLoggedInChanged(user, ChangeTypes.removed);
                // The else belongs to the inner if: when the current user logs out, the current
                // user passes to the remaining user only if exactly one is left. Example: A, B and
                // C are logged in and A is current; logging out A leaves two, so the current user
                // becomes null.
                if (CurrentUser == user)
                    if (_UsersLoggedIn.Count == 1)
                        CurrentUser = _UsersLoggedIn.First();
                    else
                        CurrentUser = null;
            }
        }


        public void LogoutAll()
        {
            // UsersLoggedIn returns a fresh list, so Logout can remove users from the set while
            // this loop runs.
            foreach (var user in UsersLoggedIn)
                Logout(user);
        }
        public IEnumerable<User> UsersLoggedIn
        {
            get
            {
                return _UsersLoggedIn.ToList();
            }
        }
    }
}
