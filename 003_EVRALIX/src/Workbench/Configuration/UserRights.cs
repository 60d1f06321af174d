/*
 * Holds one user's security rights: a user ID, an admin switch, and a SecurityRightsCollection of
 * per-right allowed flags. Change notifications flow upward. The collection's UpdateStateChanged
 * marks this object dirty and re-raises UpdateStateChanged, and its SecurityRightValueChanged is
 * forwarded to this object's subscribers. Static factories build a full list from six rights enums
 * using either their default or their admin values. HasRight consults the enum admin defaults
 * first when IsAdmin is set, and the collection otherwise. The user ID and collection round-trip
 * through a versioned binary record, and Clone copies them into a fresh instance whose dirty flags
 * are cleared.
 */
using EVRALIX.Enums;
using EVRALIX.Project.Events;
using EVRALIX.Serialization;
using System;
using System.Linq;

namespace EVRALIX.Workbench.Configuration
{
    public class UserRights : IDSISerializer, IDisposable
    {
        /// <summary>
        /// Version stamp written first in every record; Read reads it but does not branch on it.
        /// </summary>
        private static readonly short FILEVER = 0x64;

        #region Member_UpdateStateChanged

        /// <summary>
        /// Numeric user identifier, 0 in a new instance.
        /// </summary>
        private int _userID;

        /// <summary>
        /// Raised on every assignment to UpdateRequired, including those caused by changes inside
        /// Rights.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Carries the collection's SecurityRightValueChanged events and the ones raised by
        /// ForceSecurityRightsUpdate.
        /// </summary>
        public event SecurityRightValueChangedHandler SecurityRightValueChanged;
        #endregion

        /// <summary>
        /// The setter skips equal values, so only a real change marks the object dirty.
        /// </summary>
        public int UserID
        {
            get
            {
                return _userID;
            }
            set
            {
                if (_userID == value)
                    return;

                _userID = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Plain auto-property: changing it does not mark the object dirty, and HasRight reads it
        /// on every call.
        /// </summary>
        public bool IsAdmin { get; set; }
        /// <summary>
        /// The initializer's collection is replaced in the constructor, and the constructor's
        /// instance is the one whose events this object listens to. The private setter keeps
        /// outside code from swapping it.
        /// </summary>
        public SecurityRightsCollection Rights { get; private set; } = new SecurityRightsCollection();
        private bool _updateRequired;
        /// <summary>
        /// Dirty flag; its setter raises UpdateStateChanged on every assignment.
        /// </summary>
        public bool UpdateRequired
        {
            get { return _updateRequired; }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears this object's flag and the collection's, without raising UpdateStateChanged here.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
            Rights.ResetUpdateRequired();
        }
        /// <summary>
        /// Subscribed to Rights.UpdateStateChanged in the constructor, so any change inside the
        /// collection marks this user dirty and raises this object's event.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #region Constructor

        /// <summary>
        /// Both collection events are wired before anything is added, so every later change to
        /// Rights is reported through this object.
        /// </summary>
        public UserRights()
        {
            _userID = 0;
            Rights = new SecurityRightsCollection();
            Rights.UpdateStateChanged += Member_UpdateStateChanged;
            Rights.SecurityRightValueChanged += Rights_SecurityRightValueChanged;
            IsAdmin = false;

            _updateRequired = false;
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, removes every external listener from UpdateStateChanged. It then
        /// detaches this object's own handlers from Rights before disposing the collection, so the
        /// collection keeps no delegate pointing back here.
        /// </summary>
        public void Dispose(bool disposing)
        {
            //
            // Remove all events listeners that are still listening for this object
            //
            if (disposing)
            {

                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }

                Rights.UpdateStateChanged -= Member_UpdateStateChanged;
                Rights.SecurityRightValueChanged -= Rights_SecurityRightValueChanged;
                Rights.Dispose();
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Re-raises with the original sender, so subscribers see whatever object Rights reported
        /// rather than this UserRights.
        /// </summary>
        private void Rights_SecurityRightValueChanged(object sender, SecurityRightValueChangedArgs e)
        {
            SecurityRightValueChanged?.Invoke(sender, e);
        }
        #endregion
        #region Public
        /// <summary>
        /// Raises SecurityRightValueChanged with a null sender and arguments built with true,
        /// without touching any right or the dirty flag.
        /// </summary>
        public void ForceSecurityRightsUpdate()
        {
            SecurityRightValueChanged?.Invoke(null, new SecurityRightValueChangedArgs(true));
        }
        /// <summary>
        /// Adds one SecurityRight for every value of each of the six rights enums. Each right is
        /// keyed by the value cast to UInt16 and allowed according to that value's
        /// GetDefaultBooleanValue.
        /// </summary>
        public static UserRights GetDefaultRightsList()
        {
            UserRights newUserRights = new UserRights();

            foreach (ProjectRights item in Enum.GetValues(typeof(ProjectRights)))
            {
                newUserRights.Rights.Add(new SecurityRight((UInt16)item, item.GetDefaultBooleanValue()), false, false, false);
            }
            foreach (MenuRights item in Enum.GetValues(typeof(MenuRights)))
            {
                newUserRights.Rights.Add(new SecurityRight((UInt16)item, item.GetDefaultBooleanValue()), false, false, false);
            }
            foreach (ToolbarRights item in Enum.GetValues(typeof(ToolbarRights)))
            {
                newUserRights.Rights.Add(new SecurityRight((UInt16)item, item.GetDefaultBooleanValue()), false, false, false);
            }
            foreach (ViewRights item in Enum.GetValues(typeof(ViewRights)))
            {
                newUserRights.Rights.Add(new SecurityRight((UInt16)item, item.GetDefaultBooleanValue()), false, false, false);
            }
            foreach (PanelRights item in Enum.GetValues(typeof(PanelRights)))
            {
                newUserRights.Rights.Add(new SecurityRight((UInt16)item, item.GetDefaultBooleanValue()), false, false, false);
            }
            foreach (DatabaseRights item in Enum.GetValues(typeof(DatabaseRights)))
            {
                newUserRights.Rights.Add(new SecurityRight((UInt16)item, item.GetDefaultBooleanValue()), false, false, false);
            }

            return newUserRights;
        }
        /// <summary>
        /// Same shape as GetDefaultRightsList, but takes GetDefaultAdminValue, which returns an
        /// object. Any value that is not a bool is added as false. Example: a right whose admin
        /// value is null is added with false.
        /// </summary>
        public static UserRights GetAdminRights()
        {
            UserRights newUserRights = new UserRights();

            foreach (ProjectRights item in Enum.GetValues(typeof(ProjectRights)))
            {
                object value = item.GetDefaultAdminValue();
                bool boolValue = false;
                if (value is bool)
                {
                    boolValue = (bool)value;
                }

                newUserRights.Rights.Add(new SecurityRight((UInt16)item, boolValue), false, false, false);
            }
            foreach (MenuRights item in Enum.GetValues(typeof(MenuRights)))
            {
                object value = item.GetDefaultAdminValue();
                bool boolValue = false;
                if (value is bool)
                {
                    boolValue = (bool)value;
                }

                newUserRights.Rights.Add(new SecurityRight((UInt16)item, boolValue), false, false, false);
            }
            foreach (ToolbarRights item in Enum.GetValues(typeof(ToolbarRights)))
            {
                object value = item.GetDefaultAdminValue();
                bool boolValue = false;
                if (value is bool)
                {
                    boolValue = (bool)value;
                }

                newUserRights.Rights.Add(new SecurityRight((UInt16)item, boolValue), false, false, false);
            }
            foreach (ViewRights item in Enum.GetValues(typeof(ViewRights)))
            {
                object value = item.GetDefaultAdminValue();
                bool boolValue = false;
                if (value is bool)
                {
                    boolValue = (bool)value;
                }

                newUserRights.Rights.Add(new SecurityRight((UInt16)item, boolValue), false, false, false);
            }
            foreach (PanelRights item in Enum.GetValues(typeof(PanelRights)))
            {
                object value = item.GetDefaultAdminValue();
                bool boolValue = false;
                if (value is bool)
                {
                    boolValue = (bool)value;
                }

                newUserRights.Rights.Add(new SecurityRight((UInt16)item, boolValue), false, false, false);
            }
            foreach (DatabaseRights item in Enum.GetValues(typeof(DatabaseRights)))
            {
                object value = item.GetDefaultAdminValue();
                bool boolValue = false;
                if (value is bool)
                {
                    boolValue = (bool)value;
                }

                newUserRights.Rights.Add(new SecurityRight((UInt16)item, boolValue), false, false, false);
            }

            return newUserRights;
        }

        #endregion
        #region IDSISerializer interface
        /// <summary>
        /// Reads the version and the user ID, then fills the existing Rights instance, so the event
        /// subscriptions made in the constructor stay in place. The version value is not used.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            var fileVersion = reader.ReadInt16();
            _userID = reader.ReadInt32();
            reader.ReadClassData(Rights);
        }

        /// <summary>
        /// Writes version, user ID and the rights collection in Read's order. Returns the byte
        /// total: 2 for the short, 4 for the int, plus what WriteObject reports. Example: if the
        /// collection writes 40 bytes, the result is 46.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(_userID);
            int bytesWritten = writer.WriteObject(Rights);

            return sizeof(short) + sizeof(int) + bytesWritten;
        }
        #endregion
        #region Clone
        /// <summary>
        /// The user ID is copied straight into the field, so no event fires. Each right is cloned
        /// into the new collection. ResetUpdateRequired then clears any dirty flags the additions
        /// set on the copy and its collection.
        /// </summary>
        public UserRights Clone()
        {
            UserRights newUserRights = new UserRights
            {
                _userID = _userID
            };
            foreach (var item in this.Rights)
            {
                newUserRights.Rights.Add(item.Clone(), false, false, false);
            }
            newUserRights.ResetUpdateRequired();

            return newUserRights;
        }
        #endregion
        #region IsAllowed
        /// <summary>
        /// Each typed overload converts its enum value to UInt16 and defers to HasRight(UInt16), so
        /// all six enum families are looked up by the same numeric ID.
        /// </summary>
        public bool HasRight(ProjectRights projectRight)
        {
            return HasRight((UInt16)projectRight);
        }
        public bool HasRight(MenuRights menuRight)
        {
            return HasRight((UInt16)menuRight);
        }
        public bool HasRight(ToolbarRights toolbarRight)
        {
            return HasRight((UInt16)toolbarRight);
        }
        public bool HasRight(ViewRights viewRight)
        {
            return HasRight((UInt16)viewRight);
        }
        public bool HasRight(PanelRights panelRight)
        {
            return HasRight((UInt16)panelRight);
        }
        public bool HasRight(DatabaseRights databaseRight)
        {
            return HasRight((UInt16)databaseRight);
        }

        /// <summary>
        /// For an admin, the category from SecurityRight.GetRightType picks which enum the ID is
        /// cast to, and a bool admin default decides the answer outright. An Unknown category or a
        /// non-bool admin value falls through to the ordinary lookup, as does every query for a
        /// non-admin. Example: with IsAdmin false and no right of that ID in Rights, the result is
        /// false.
        /// </summary>
        public bool HasRight(UInt16 rightID)
        {
            if (IsAdmin)
            {
                RightsType rightsType = SecurityRight.GetRightType(rightID);
                switch (rightsType)
                {
                    case RightsType.Unknown:
                        break;
                    case RightsType.Project:
                        object projectValue = ((ProjectRights)rightID).GetDefaultAdminValue();
                        if (projectValue is bool)
                        {
                            return (bool)projectValue;
                        }
                        break;
                    case RightsType.Menu:
                        object menuValue = ((MenuRights)rightID).GetDefaultAdminValue();
                        if (menuValue is bool)
                        {
                            return (bool)menuValue;
                        }
                        break;
                    case RightsType.Toolbar:
                        object toolbarValue = ((ToolbarRights)rightID).GetDefaultAdminValue();
                        if (toolbarValue is bool)
                        {
                            return (bool)toolbarValue;
                        }
                        break;
                    case RightsType.View:
                        object viewValue = ((ViewRights)rightID).GetDefaultAdminValue();
                        if (viewValue is bool)
                        {
                            return (bool)viewValue;
                        }
                        break;
                    case RightsType.Panel:
                        object panelValue = ((PanelRights)rightID).GetDefaultAdminValue();
                        if (panelValue is bool)
                        {
                            return (bool)panelValue;
                        }
                        break;
                    case RightsType.Database:
                        object databaseValue = ((DatabaseRights)rightID).GetDefaultAdminValue();
                        if (databaseValue is bool)
                        {
                            return (bool)databaseValue;
                        }
                        break;
                }
            }
            // A right absent from the collection counts as not allowed.
            SecurityRight securityRight = Rights.Find(rightID);
            return securityRight != null &&
                securityRight.Allowed;
        }

        #endregion
    }
}
