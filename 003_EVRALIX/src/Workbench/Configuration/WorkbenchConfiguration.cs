/*
 * Stores workbench user security rights and the settings needed to load and save them as a binary
 * file, normally gzip-compressed. UserRightsCollection keeps per-user UserRights ordered by UserID
 * and forwards their change events. WorkbenchConfiguration owns a default user, that collection,
 * an optional inherited rights set and a current and a selected user. From those layers it
 * rebuilds two "applied" rights sets: defaults first, then inherited, then the user's own rights.
 * Change notifications flow from the members up through UpdateRequired, and from the current user
 * or inherited rights into CurrentUserAppliedRights and the CurrentAppliedRightsChanged event.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using EVRALIX.Project.Events;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static System.Net.Mime.MediaTypeNames;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Keeps UserRights sorted ascending by UserID so that Add and Find can use binary search, and
    /// merges member change events into its own UpdateStateChanged and SecurityRightsChanged.
    /// </summary>
    public class UserRightsCollection : IEnumerable<UserRights>, IDSISerializer, IDisposable
    {
        /// <summary>
        /// Version stamp written as a 16-bit value at the start of every serialized collection;
        /// Read consumes it without checking it.
        /// </summary>
        private static readonly short FILEVER = 100;

        private readonly List<UserRights> _list = [];
        /// <summary>
        /// Set when any member reports a change; cleared without an event by ResetUpdateRequired.
        /// </summary>
        private bool _updateRequired;

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e) 
        { 
            UpdateStateChanged?.Invoke( this, e); 
        }

        public event SecurityRightValueChangedHandler? SecurityRightsChanged;

        public bool UpdateRequired
        {
            get => _updateRequired;
            // Raises UpdateStateChanged on every assignment, even when the value does not change
            // and even when it is set to false.
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Clears the flag directly, bypassing the setter, so no UpdateStateChanged event fires.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }
        /// <summary>
        /// Any member's UpdateStateChanged marks the whole collection as needing an update.
        /// </summary>
        private void Right_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        public UserRightsCollection() { }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only detaches this collection's own UpdateStateChanged subscribers. The contained users
        /// are neither disposed nor unhooked here; Clear is what disposes them.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null) 
                {
                    // GetInvocationList returns a snapshot array, so removing handlers inside the
                    // loop does not disturb the iteration.
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Index order is ascending UserID, not insertion order.
        /// </summary>
        public UserRights this[int index] => _list[index];

        /// <summary>
        /// Disposes every user before emptying the list, so the removed objects must not be used
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            foreach (UserRights user in _list)
            {
                user.Dispose();
            }
            _list.Clear();
        }

        /// <summary>
        /// Inserts in UserID order, and a user whose ID is already present is silently ignored. The
        /// event handlers are hooked only when the user is actually stored.
        /// </summary>
        public void Add(UserRights userRights)
        {
            var userID = userRights.UserID;
            var spos = 0;
            var ipos = 0;
            var epos = _list.Count;
            var fpos = epos;
            // Lower-bound binary search: spos ends at the first index whose UserID is not less
            // than userID. For IDs [3,7,9] and userID 8, ipos=1 (7<8) gives spos=2; ipos=2 (9 is
            // not <8) gives fpos=2; the loop stops with spos=2.
            while (spos < fpos)
            {
                ipos = spos + (fpos - spos) / 2;
                if (_list[ipos].UserID < userID)
                    spos = ipos + 1;
                else
                    fpos = ipos;
            }
            // Duplicate check. A match at spos means this UserID is already stored, so the call
            // returns without subscribing to the user's events.
            if (spos < epos && _list[spos].UserID == userID)
                return;
            userRights.UpdateStateChanged += Right_UpdateStateChanged;
            userRights.SecurityRightValueChanged += UserRights_SecurityRightValueChanged;
            // spos equal to the old count means the ID is larger than all others (e.g. 12 into
            // [3,7,9]), so the user is appended. Otherwise it goes in at spos, e.g. 8 into [3,7,9]
            // gives [3,7,8,9].
            if (spos == epos)
            {
                _list.Add(userRights);
            }
            else _list.Insert(spos, userRights);
        }

        /// <summary>
        /// Re-raises a member's rights change with the original sender, so listeners see the
        /// SecurityRight or UserRights that changed rather than the collection.
        /// </summary>
        private void UserRights_SecurityRightValueChanged(object? sender, SecurityRightValueChangedArgs e)
        {
            SecurityRightsChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Same lower-bound search as Add. Returns null on an empty list or when the ID is absent;
        /// this relies on the list being in ascending UserID order.
        /// </summary>
        public UserRights? Find(int userID)
        {
            var spos = 0;
            var ipos = 0;
            var epos = _list.Count;
            var fpos = epos;
            while (spos < fpos)
            {
                ipos = spos + (fpos - spos) / 2;
                if (_list[ipos].UserID < userID)
                    spos = ipos + 1;
                else
                    fpos = ipos;
            }
            if (spos < epos && _list[spos].UserID == userID)
                return _list[spos];
            return null;
        }

        public IEnumerator<UserRights> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<UserRights> IEnumerable<UserRights>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Appends users in the order they were stored without re-sorting. Find depends on that
        /// stored order already being ascending by UserID, as Write produces from a list built
        /// through Add.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Version number is read only to advance the stream.
            _ = reader.ReadInt16();

            var cnt = reader.ReadInt32();

            // Pre-sizes the list from the stored count; a negative count would make this
            // assignment throw.
            _list.Capacity = cnt;

            for (var ind = 0; ind < cnt; ind++)
            {
                // A null entry is skipped, so the resulting list can hold fewer users than the
                // stored count.
                var userRights = reader.ReadObject<UserRights>();

                if (userRights != null)
                {
                    userRights.UpdateStateChanged += Right_UpdateStateChanged;
                    userRights.SecurityRightValueChanged += UserRights_SecurityRightValueChanged;
                    _list.Add(userRights);
                }
            }
        }

        /// <summary>
        /// Writes the version, the count and then each user in list order. Read expects exactly
        /// this layout.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            var numbytes = 0;

            writer.Write(FILEVER);

            var cnt = _list.Count;

            writer.Write(cnt);

            for (var ind = 0; ind < cnt; ind++)
            {
                numbytes += writer.WriteObject(_list[ind]);
            }
            // Returns the number of bytes written: 2 for the version short, 4 for the int count,
            // plus each user's reported size. For example, three users of 50 bytes each give
            // 2+4+150=156.
            return 2 + 4 + numbytes;
        }
    }

    /// <summary>
    /// Holds the admin password, the default user, the user collection and the user-selection
    /// state. It also maintains CurrentUserAppliedRights, which is the effective rights set raised
    /// through CurrentAppliedRightsChanged, and SelectedUserAppliedRights, a recomputed view for
    /// the selected user.
    /// </summary>
    public class WorkbenchConfiguration : IDSISerializer, IDisposable
    {
        /// <summary>
        /// Version stamp written first by Write and skipped by Read.
        /// </summary>
        private static readonly short FILEVER = 100;

        private bool _updateRequired;
        /// <summary>
        /// Optional rights layer that sits between the built-in defaults and a user's own rights
        /// when the applied rights are rebuilt.
        /// </summary>
        private UserRights? inheritedRights;
        private UserRights? _selectedUser;
        private UserRights? _currentUser;

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e) 
        {
            UpdateStateChanged?.Invoke(this, e); 
        }

        public event EventHandler? CurrentAppliedRightsChanged;
        private void OnCurrentAppliedRightsChanged(EventArgs e)
        {
            CurrentAppliedRightsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Only a real change marks the configuration as needing an update.
        /// </summary>
        public string AdminPassword { get => _adminPassword; set
            {
                if (_adminPassword == value) return;
                _adminPassword = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Replaced by InitializeList and Clone; its UpdateStateChanged must stay hooked to
        /// Member_UpdateStateChanged so that edits set UpdateRequired.
        /// </summary>
        public UserRights DefaultUser { get; private set; }

        public UserRightsCollection Users { get; private set; }

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag here and on the default user and the user collection without raising
        /// UpdateStateChanged, so listeners are not told the state went back to clean.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;

            DefaultUser.ResetUpdateRequired();
            Users.ResetUpdateRequired();
        }

        private void Member_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Moves the SecurityRightValueChanged subscription from the old object to the new one. It
        /// then rebuilds both applied sets, and the current one raises CurrentAppliedRightsChanged
        /// even when the value is unchanged.
        /// </summary>
        public UserRights? InheritedRights
        {
            get => inheritedRights; set
            {
                if (inheritedRights != null)
                {
                    inheritedRights.SecurityRightValueChanged -= InheritedRights_SecurityRightValueChanged;
                }

                inheritedRights = value;

                if (inheritedRights != null)
                {
                    inheritedRights.SecurityRightValueChanged += InheritedRights_SecurityRightValueChanged;
                }

                SetSelectedUserAppliedRights();
                SetCurrentUserAppliedRights(true);
            }
        }

        /// <summary>
        /// An inherited right is copied into the applied set only when the current user has no
        /// entry of its own with that RightID, so a user's own setting is not replaced by an
        /// inherited change. A sender that is not a SecurityRight only triggers the notification.
        /// </summary>
        private void InheritedRights_SecurityRightValueChanged(object? sender, SecurityRightValueChangedArgs e)
        {
            if (sender is SecurityRight sr)
            {
                if (CurrentUser?.Rights.Find(sr.RightID) == null)
                {
                    CurrentUserAppliedRights.Rights.Add(sr, e.NotifyChanges, false, e.NotifyChanges);

                    if (e.NotifyChanges)
                        OnCurrentAppliedRightsChanged(EventArgs.Empty);
                }
            }
            else if (e.NotifyChanges)
                OnCurrentAppliedRightsChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Changes from the current user are always copied into the applied set, with NotifyChanges
        /// passed through so that quiet updates stay quiet.
        /// </summary>
        private void CurrentRights_SecurityRightValueChanged(object? sender, SecurityRightValueChangedArgs e)
        {
            if (sender is SecurityRight sr)
            {
                CurrentUserAppliedRights.Rights.Add(sr, e.NotifyChanges, false, e.NotifyChanges);
                if (e.NotifyChanges) 
                    OnCurrentAppliedRightsChanged(EventArgs.Empty);
            }
            else if (e.NotifyChanges)
                OnCurrentAppliedRightsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Kicks the user's security rights change notifications to force an update to the app
        /// </summary>
        public void ForceCurrentAppliedChanges()
        {
            CurrentUser?.ForceSecurityRightsUpdate();
        }

        public string ConfigurationLevel { get; set; } = string.Empty;

        private string _adminPassword = string.Empty;
        /// <summary>
        /// The applied view for the selected user is rebuilt only when a different object is
        /// assigned.
        /// </summary>
        public UserRights? SelectedUser { get => _selectedUser; set
            { 
                if (_selectedUser == value) return;
                _selectedUser = value;
                
                SetSelectedUserAppliedRights();
            } 
        }
        /// <summary>
        /// Receives rights from the defaults, inherited rights and selected user through
        /// SetSelectedUserAppliedRights; it raises no event of its own here.
        /// </summary>
        public UserRights SelectedUserAppliedRights { get; private set; }


        /// <summary>
        /// Moves the SecurityRightValueChanged subscription to the new user, then rebuilds the
        /// current applied rights and notifies. Setting null leaves only the defaults, inherited
        /// rights and, if present, the DefaultUser layer.
        /// </summary>
        public UserRights? CurrentUser { get => _currentUser; set {
                if (_currentUser == value) return;

                if (_currentUser != null)
                {
                    _currentUser.SecurityRightValueChanged -= CurrentRights_SecurityRightValueChanged;
                }

                _currentUser = value;

                if (_currentUser != null)
                {
                    _currentUser.SecurityRightValueChanged += CurrentRights_SecurityRightValueChanged;
                }

                SetCurrentUserAppliedRights(true);
            } }

        /// <summary>
        /// This is the set listeners read after CurrentAppliedRightsChanged. Its own
        /// SecurityRightValueChanged is forwarded as that event when NotifyChanges is set.
        /// </summary>
        public UserRights CurrentUserAppliedRights { get; private set; }

        public string Filename { get; set; } = string.Empty;

        /// <summary>
        /// Builds a full configuration with admin defaults for the applied sets and an empty
        /// DefaultUser. The flag is cleared afterwards because setting up members may have set it.
        /// </summary>
        public WorkbenchConfiguration()
        {
            _adminPassword = "wbadmin";   //Initial password 
            InitializeList(false, true);

            _updateRequired = false;
        }

        /// <summary>
        /// With defaultUserOnly, DefaultUser is a full rights list and changes in the user
        /// collection are not tracked.
        /// </summary>
        public WorkbenchConfiguration(bool defaultUserOnly, bool adminDefaults)
        {
            _adminPassword = "wbadmin";   //Initial password 
            InitializeList(defaultUserOnly, adminDefaults);

            _updateRequired = false;
        }

        /// <summary>
        /// Both constructors route through here; Clone relies on the parameterless path, where
        /// Users changes feed UpdateRequired.
        /// </summary>
        private void InitializeList(bool defaultsOnly, bool adminDefaults)
        {
            ConfigurationLevel = "<Unknown>";

            // The applied sets start from admin or default rights depending on adminDefaults; each
            // call creates a separate UserRights object, so the two sets are independent.
            CurrentUserAppliedRights = adminDefaults ? UserRights.GetAdminRights() : UserRights.GetDefaultRightsList();
            CurrentUserAppliedRights.SecurityRightValueChanged += CurrentUserAppliedRights_SecurityRightValueChanged; // Currently Applied Rights
            SelectedUserAppliedRights = adminDefaults? UserRights.GetAdminRights() : UserRights.GetDefaultRightsList();

            Users = [];
            // In defaults-only mode Users.UpdateStateChanged is not hooked, so edits to users do
            // not set UpdateRequired.
            if (defaultsOnly)
            {
                DefaultUser = adminDefaults ? UserRights.GetAdminRights() : UserRights.GetDefaultRightsList();
            }
            else
            {
                DefaultUser = new UserRights();
                Users.UpdateStateChanged += Member_UpdateStateChanged;
            }

            // The backing fields are assigned directly to avoid the setters, so no applied-rights
            // rebuild or event happens during construction. That is why the current-user
            // subscription is added by hand on the next line.
            _selectedUser = DefaultUser;
            _currentUser = DefaultUser;
            _currentUser.SecurityRightValueChanged += CurrentRights_SecurityRightValueChanged;


            DefaultUser.UpdateStateChanged += Member_UpdateStateChanged;
        }

        private void CurrentUserAppliedRights_SecurityRightValueChanged(object? sender, SecurityRightValueChangedArgs e)
        {
            if ( e.NotifyChanges )
                OnCurrentAppliedRightsChanged(EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches every handler this object installed before disposing the members, so a disposed
        /// member cannot call back into this configuration.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= handler;
                    }
                }

                if (DefaultUser != null)
                {
                    DefaultUser.UpdateStateChanged -= Member_UpdateStateChanged;
                    DefaultUser.Dispose();
                }
                if (inheritedRights != null)
                {
                    inheritedRights.SecurityRightValueChanged -= InheritedRights_SecurityRightValueChanged;
                    inheritedRights = null;
                }
                if (_currentUser != null)
                {
                    _currentUser.SecurityRightValueChanged -= CurrentRights_SecurityRightValueChanged;
                    _currentUser.Dispose();
                    _currentUser = null;
                }
                if (CurrentUserAppliedRights != null)
                {
                    CurrentUserAppliedRights.SecurityRightValueChanged -= CurrentUserAppliedRights_SecurityRightValueChanged;
                    CurrentUserAppliedRights.Dispose();
                }
                // Assigning null goes through the SelectedUser setter, which rebuilds
                // SelectedUserAppliedRights just before that set is disposed on the next line.
                SelectedUser?.Dispose(); SelectedUser = null;
                SelectedUserAppliedRights?.Dispose();
                if (Users != null) 
                {
                    Users.UpdateStateChanged -= Member_UpdateStateChanged;
                    Users.Dispose();
                }
            }
        }

        /// <summary>
        /// Rebuilds the selected user's view in the layer order defaults, inherited, then selected
        /// user, with all notification flags off. A fresh default list is fetched on each call.
        /// </summary>
        public void SetSelectedUserAppliedRights()
        {
            foreach (var sr in UserRights.GetDefaultRightsList().Rights)
            {
                SelectedUserAppliedRights.Rights.Add(sr, false, false, false);
            }

            if (inheritedRights != null)
            {
                foreach (var sr in inheritedRights.Rights)
                {
                    SelectedUserAppliedRights.Rights.Add(sr, false, false, false);
                }
            }

            if (_selectedUser != null)
            {
                foreach (var sr in _selectedUser.Rights)
                {
                    SelectedUserAppliedRights.Rights.Add(sr, false, false, false);
                }
            }
        }
        /// <summary>
        /// Same layering as the selected view, but for the current user. When no current user is
        /// set, DefaultUser supplies the user layer. Only the final notify flag raises an event,
        /// and every individual Add runs with notifications off.
        /// </summary>
        public void SetCurrentUserAppliedRights(bool notify)
        {

            // Defaults
            foreach(var sr in UserRights.GetDefaultRightsList().Rights)
            {
                // Each later layer is added after the ones before it, so its Add sees the entries
                // those layers placed in the set.
                CurrentUserAppliedRights.Rights.Add(sr, false, false, false);
            }

            // Inherited
            if (inheritedRights != null)
            {
                foreach(var sr in inheritedRights.Rights)
                {
                    CurrentUserAppliedRights.Rights.Add(sr, false, false, false);
                }
            }

            // User Rights
            if (_currentUser != null)
            {
                foreach (var sr in _currentUser.Rights)
                {
                    CurrentUserAppliedRights.Rights.Add(sr, false, false, false);
                }
            }
            else if (DefaultUser != null)
            {
                foreach( var sr in DefaultUser.Rights)
                {
                    CurrentUserAppliedRights.Rights.Add(sr, false, false, false);
                }
            }

            //Notify change of rights
            if (notify)
                OnCurrentAppliedRightsChanged(EventArgs.Empty);

        }


        /// <summary>
        /// Goes through the CurrentUser setter, so subscriptions move and the applied rights are
        /// rebuilt with notification.
        /// </summary>
        public void ApplyDefaultUserRights()
        {
            CurrentUser = DefaultUser;
        }
        /// <summary>
        /// An unknown userID makes Find return null, leaving no current user; the applied rights
        /// then fall back to the DefaultUser layer.
        /// </summary>
        public void ApplySpecifiedUserRights(int userID)
        {
            CurrentUser = Users.Find(userID);
        }

        /// <summary>
        /// Adds every admin right into the current user's own rights with the last two Add flags
        /// set. Nothing is added if there is no current user.
        /// </summary>
        public void ApplyAdminRights()
        {
            var AdminUser = UserRights.GetAdminRights();
            // Restores the built-in initial password when it is empty; the setter also marks the
            // configuration as needing an update.
            if (string.IsNullOrEmpty(AdminPassword))
                AdminPassword = "wbadmin";
            foreach (var right in AdminUser.Rights) 
            { 
                CurrentUser?.Rights.Add(right, false, true, true);
            }
        }

        /// <summary>
        /// Fills the existing DefaultUser and Users objects in place, so the event wiring from the
        /// constructor stays intact. The layout must match Write: version, password, default user,
        /// users.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Version is read and discarded.
            _ = reader.ReadInt16();

            // Assigns the field directly, so loading does not set UpdateRequired.
            _adminPassword = reader.ReadString();
            reader.ReadClassData(DefaultUser);
            reader.ReadClassData(Users);
        }

        /// <summary>
        /// Field order here defines the file layout that Read consumes.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            var numbytes = 0;

            writer.Write(FILEVER);

            numbytes = writer.WriteString(_adminPassword);
            numbytes += writer.WriteObject(DefaultUser);
            numbytes += writer.WriteObject(Users);

            // 2 counts the version short; numbytes is the sum of the sizes reported for the
            // password string and the two objects.
            return 2 + numbytes;
        }

        /// <summary>
        /// Records the target path before saving, so Filename changes even if the save is later
        /// refused or fails.
        /// </summary>
        public void Save(Window? owner, string filename, bool overwritePrompt, bool saveBackup)
        {
            Filename = filename;
            Save(owner, overwritePrompt, saveBackup);
        }

        public void Save(Window? owner, Uri uri, bool overwritePrompt, bool saveBackup)
        { 
            // File URIs become local paths; any other URI is stored as its absolute string and
            // must then pass the path check in Save.
            Filename = uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
            Save(owner, overwritePrompt, saveBackup);
        }

        /// <summary>
        /// Because this method is async void, callers cannot await it. It returns to them at the
        /// first await, which only happens when the overwrite prompt is shown; without the prompt
        /// the whole save runs before the call returns. All exceptions are reported through
        /// ErrorMessages instead of propagating.
        /// </summary>
        public async void Save(Window? owner, bool overwritePrompt, bool saveBackup)
        {
            try
            {
            if (!FileUtil.IsValidWindowsPath(Filename))
            {
                ErrorMessages.ErrorMessage("Unable to save configuration. Invalid file path " + Filename, "Error - Invalid File Path");
                return;
            }

            var save = true;

            // The overwrite prompt appears only when the file exists and prompting was requested.
            // It is modal to owner when one is given.
            if (File.Exists(Filename) && overwritePrompt)
            {
                var box = MessageBoxManager.GetMessageBoxStandard("Overwrite Confirmation", "Select OK to overwrite existing file.", ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Info, null, WindowStartupLocation.CenterScreen);
                if (owner == null)
                {
                    save = await box.ShowAsync() == ButtonResult.Ok;
                }
                else
                {
                    save = await box.ShowWindowDialogAsync(owner) == ButtonResult.Ok;
                }
            }

            if (save)
            {
                // An existing file is either renamed to the backup name, replacing an older
                // backup, or deleted. Both paths leave Filename free for File.Create.
                if (File.Exists(Filename))
                {
                    if (saveBackup)
                    {
                        var bakname = Filename + "BAK";
                        if (File.Exists(bakname))
                        {
                            File.Delete(bakname);
                        }

                        File.Move(Filename, bakname);
                    }
                    else File.Delete(Filename);

                }

                // Creates a missing parent folder; a bare file name has no directory part and
                // skips this.
                var dirname = Path.GetDirectoryName(Filename);
                if (!string.IsNullOrWhiteSpace(dirname) && !Directory.Exists(dirname))
                {
                    Directory.CreateDirectory(dirname);
                }


                // First writes the uncompressed serialized form to Filename.
                using (var file = File.Create(Filename))
                {
                    using var bstream = new BufferedStream(file);
                    var writer = new ProjectWriter(bstream, System.Text.Encoding.UTF8);
                    _ = writer.WriteObject(this);
                    // Closing the buffered stream flushes the buffered bytes to the file before
                    // the file is renamed below.
                    bstream.Close();
                }

                //Now compress it

                var tmpname = Filename + "TMP";

                if (File.Exists(tmpname))
                {
                    File.Delete(tmpname);
                }

                // Moves the uncompressed data aside so that Filename can be recreated as the gzip
                // output read from the temporary copy.
                File.Move(Filename, tmpname);

                using (var fromstream = File.Open(tmpname, FileMode.Open))
                {
                    using var tostream = File.Create(Filename);
                    using var compstream = new System.IO.Compression.GZipStream(tostream, System.IO.Compression.CompressionMode.Compress);
                    fromstream.CopyTo(compstream);
                }

                // Failure to remove the temporary file is ignored, since the compressed file is
                // already complete.
                try { File.Delete(tmpname); } catch { }

                // Set only after a completed save; an error path leaves the flag as it was.
                UpdateRequired = false;

            }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - File Save Error for Workbench Configuration");
            }
        }

        /// <summary>
        /// Converts the URI the same way as the URI overload of Save.
        /// </summary>
        public static WorkbenchConfiguration? Load(Uri uri, bool isDefaultRights)
        {
            return Load(uri.IsFile ? uri.LocalPath : uri.AbsoluteUri, isDefaultRights);
        }

        /// <summary>
        /// Returns null when the file is missing or unreadable, after reporting the error. With
        /// isDefaultRights false, both applied sets are rebuilt without raising
        /// CurrentAppliedRightsChanged.
        /// </summary>
        public static WorkbenchConfiguration? Load(string filename, bool isDefaultRights)
        {
            WorkbenchConfiguration? wbc = null;
            try
            {
                if (File.Exists(filename))
                {
                    // First attempt reads the file as gzip; any exception falls through to the
                    // uncompressed attempt below.
                    try
                    {
                        using (var file = File.Open(filename, FileMode.Open))
                        {
                            using var bfile = new BufferedStream(file);

                            using var gzipStream = new System.IO.Compression.GZipStream(bfile, System.IO.Compression.CompressionMode.Decompress, true);

                            var reader = new ProjectReader(gzipStream, System.Text.Encoding.UTF8, null, null);
                            wbc = reader.ReadObject<WorkbenchConfiguration>();
                            if (wbc != null)
                                wbc.Filename = filename;
                            gzipStream.Close();
                        }
                    }
                    catch
                    {
                        //Try uncompressed
                        try
                        {

                            // Fallback for files that were not compressed, reopening the file from
                            // the start.
                            using var file = File.Open(filename, FileMode.Open);
                            using var bfile = new BufferedStream(file);
                            var reader = new ProjectReader(bfile, System.Text.Encoding.UTF8, null, null);
                            wbc = reader.ReadObject<WorkbenchConfiguration>();
                            if (wbc != null)
                                wbc.Filename = filename;
                            bfile.Close();
                        }
                        catch(Exception ex)
                        {
                            ErrorMessages.ErrorMessage(ex, "Error - File Read Error for Workbench Configuration");
                        }
                    }
                }
                else
                {
                    ErrorMessages.ErrorMessage("Unable to locate file " + filename, "Error - File Open Error");
                }
            }
            catch (Exception ex)
            { 
                ErrorMessages.ErrorMessage(ex, "Error - File Open Error for Workbench Configuration");
            }

            // Skipped for default-rights loads so GetDefaultConfiguration gets the stored rights
            // without applied-set rebuilding.
            if (!isDefaultRights && wbc != null)
            {
                wbc.SetCurrentUserAppliedRights(false);
                wbc.SetSelectedUserAppliedRights();
            }

            return wbc;
        }

        /// <summary>
        /// Returns the expected configuration filename for the passed in project file
        /// </summary>
        /// <param name="projectFilename"></param>
        /// <returns></returns>
        public static string GetConfigFileForProjectFile(string projectFilename)
        {
            // Replaces the project file's extension with .wbc in the same folder, e.g.
            // "/data/plant.prj" gives "/data/plant.wbc". Any exception from the path helpers
            // yields an empty string.
            try
            {
                return Path.Combine(Path.GetDirectoryName(projectFilename) ?? string.Empty, Path.GetFileNameWithoutExtension(projectFilename) + ".wbc");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the default configuration file location
        /// </summary>
        public static string GetDefaultConfigurationLocation => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\EVRALIX International\\EVRALIX Workbench";

        /// <summary>
        /// Gets the default configuration file name and path
        /// </summary>
        public static string GetDefaultConfigurationFilename => GetDefaultConfigurationLocation + "\\Workbench.wbc";

        /// <summary>
        /// Returns the default configuration for the workbench based on the defaults set by the master administrator. Creates a default configuration
        /// file if one doesn't already exist
        /// </summary>
        /// <returns></returns>
        public static WorkbenchConfiguration GetDefaultConfiguration(bool adminDefaults)
        {
            // Loads the shared default file. Any rights from the requested default set that are
            // missing are added, and the file is re-saved when something was added. If nothing
            // usable was loaded, a defaults-only configuration is created and saved in its place.
            var filename = GetDefaultConfigurationFilename;
            WorkbenchConfiguration? config = null;


            if (File.Exists(filename))
            {
                try
                {
                    config = Load(filename, true);
                    var defaults = adminDefaults ? UserRights.GetAdminRights() : UserRights.GetDefaultRightsList();
                    var validationNeeded = false;
                    foreach (var right in defaults.Rights)
                    {
                        // AddIfMissing results are OR-ed together, so one added right is enough to
                        // trigger the save. A null config contributes false through the ??
                        // operator.
                        validationNeeded |= config?.DefaultUser.Rights.AddIfMissing(right)??false;
                    }

                    if (validationNeeded)
                    {
                        // No prompt and no backup are requested, so this save runs to completion
                        // before returning.
                        config?.Save(null, false, false);
                    }

                }
                catch
                {
                    //Configuration file is old or damaged so create new
                    config = new WorkbenchConfiguration(true, adminDefaults);
                }
            }

            // Reached when the file does not exist or Load returned null after reporting its
            // error.
            if (config == null)
            {
                config = new WorkbenchConfiguration(true, adminDefaults);
                config.Save(null, filename, false, false);
            }

            return config;
        }

        /// <summary>
        /// Returns the write time for the default configuration file
        /// </summary>
        /// <returns></returns>
        public static DateTime GetDefaultConfigurationWriteTime()
        {
            var filename = GetDefaultConfigurationFilename;
            if (File.Exists(filename))
            {
                return File.GetLastWriteTime(filename);
            }
            // A missing file yields the default DateTime value, i.e. DateTime.MinValue.
            return new DateTime();
        }

        /// <summary>
        /// Creates a deep clone of the configuration
        /// </summary>
        /// <returns></returns>
        public WorkbenchConfiguration Clone()
        {
            // The parameterless constructor gives the clone a tracked Users collection, into which
            // the cloned users are then added.
            var clone = new WorkbenchConfiguration();

            // Moves the update-tracking handler from the constructor's DefaultUser to the cloned
            // one, so edits to the clone's default user still set the clone's UpdateRequired.
            clone.DefaultUser.UpdateStateChanged -= clone.Member_UpdateStateChanged;
            clone.DefaultUser = DefaultUser.Clone();
            clone.DefaultUser.UpdateStateChanged += clone.Member_UpdateStateChanged;

            // Maps the current user onto the clone's matching object: null stays null, DefaultUser
            // becomes the cloned default user, and a collection member becomes its clone in the
            // loop below. InheritedRights, SelectedUser and ConfigurationLevel keep the values the
            // constructor gave the clone.
            if (CurrentUser == null)
            {
                if (clone._currentUser != null) clone.CurrentUser = null;
            }
            else if (CurrentUser == DefaultUser)
            {
                if (clone._currentUser != clone.DefaultUser) clone.CurrentUser = clone.DefaultUser;
            }

            foreach (var user in Users)
            {
                var newUser = user.Clone();
                if (CurrentUser == user) clone.CurrentUser = newUser;

                clone.Users.Add(newUser);
            }

            clone.Filename = Filename;
            // Assigned to the field so the copy does not set UpdateRequired.
            clone._adminPassword = _adminPassword;

            // Clears the flags raised while the clone was assembled, so it starts out unmodified.
            clone.ResetUpdateRequired();

            return clone;
        }
    }
}
