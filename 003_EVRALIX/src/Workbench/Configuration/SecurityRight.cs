/*
 * Represents a single permission: a numeric right ID and an allowed flag. The thousands range of
 * the ID selects a category (Project, Menu, Toolbar, View, Panel, Database), and that category
 * decides which enum the ID is cast to, both for display text and for the default allowed value.
 * SetValue changes the flag and can raise two separate notifications, SecurityRightValueChanged
 * for the value and UpdateStateChanged through UpdateRequired. SecurityRightsCollection subscribes
 * to both events and relays them.
 */
using System;
using System.Linq;
using EVRALIX.Collections;
using EVRALIX.Enums;
using EVRALIX.Project.Events;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Configuration
{
    public class SecurityRight : IDSISerializer, IDisposable
    {
        #region UpdateStateChanged Event Members
        public event System.EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(System.EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion

        #region SecurityRightValueChanged Event Members
        public event SecurityRightValueChangedHandler? SecurityRightValueChanged;
        private void OnSecurityRightValueChanged(Project.Events.SecurityRightValueChangedArgs e)
        {
            SecurityRightValueChanged?.Invoke(this, e);
        }
        #endregion

        #region Member Variables
        private ushort _rightID;
        private bool _allowed;
        private bool _updateRequired;
        #endregion

        #region Public Properties
        /// <summary>
        /// Read-only; it is set only by the constructor or by Read. SecurityRightsCollection keeps
        /// its list sorted on this value.
        /// </summary>
        public ushort RightID
        {
            get
            {
                return _rightID;
            }
        }

        public bool Allowed
        {
            get
            {
                return _allowed;
            }
        }

        /// <summary>
        /// The flag boxed as object. SecurityRightsCollection.Add passes this to SetValue on an
        /// existing entry when the same ID is added again.
        /// </summary>
        public object Value
        {
            get
            {
                return _allowed;
            }
        }

        /// <summary>
        /// A value that is not a bool is ignored entirely. For a bool, the flag is stored even if
        /// it is unchanged. notifyFirstLevel controls whether SecurityRightValueChanged is raised,
        /// and notify is only carried inside the event arguments. The value event fires before
        /// UpdateRequired is set.
        /// </summary>
        public void SetValue(object value, bool notify, bool updateRequired, bool notifyFirstLevel)
        {
            if (value is bool)
            {
                _allowed = (bool)value;
                if (notifyFirstLevel)
                    OnSecurityRightValueChanged(new Project.Events.SecurityRightValueChangedArgs(notify));
                if (updateRequired)
                    UpdateRequired = true;
            }
        }

        /// <summary>
        /// For example, ID 2005 falls in the Menu range, so it is cast to MenuRights before the
        /// display text is looked up.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                switch (SecurityType)
                {
                    case RightsType.Project:
                        {
                            return EnumHelper.GetDisplayValue((ProjectRights)_rightID);
                        }

                    case RightsType.Menu:
                        {
                            return EnumHelper.GetDisplayValue((MenuRights)_rightID);
                        }

                    case RightsType.Toolbar:
                        {
                            return EnumHelper.GetDisplayValue((ToolbarRights)_rightID);
                        }

                    case RightsType.View:
                        {
                            return EnumHelper.GetDisplayValue((ViewRights)_rightID);
                        }

                    case RightsType.Panel:
                        {
                            return EnumHelper.GetDisplayValue((PanelRights)_rightID);
                        }

                    case RightsType.Database:
                        {
                            return EnumHelper.GetDisplayValue((DatabaseRights)_rightID);
                        }

                    // Reached for IDs below 1000 or at 7000 and above, which GetRightType reports
                    // as Unknown.
                    default:
                        {
                            return "<Unknown User Right>";
                        }
                }
            }
        }

        public RightsType SecurityType
        {
            get
            {
                return GetRightType(_rightID);
            }
        }

        /// <summary>
        /// Ranges are half-open. For example, 3999 maps to Toolbar, 4000 to View, 999 to Unknown
        /// and 7000 to Unknown.
        /// </summary>
        public static RightsType GetRightType(int rightID)
        {
            if (rightID < 1000)
                return RightsType.Unknown;
            if (rightID >= 1000 && rightID < 2000)
                return RightsType.Project;
            if (rightID >= 2000 && rightID < 3000)
                return RightsType.Menu;
            if (rightID >= 3000 && rightID < 4000)
                return RightsType.Toolbar;
            if (rightID >= 4000 && rightID < 5000)
                return RightsType.View;
            if (rightID >= 5000 && rightID < 6000)
                return RightsType.Panel;
            if (rightID >= 6000 && rightID < 7000)
                return RightsType.Database;
            return RightsType.Unknown;
        }

        public bool UpdateRequired
        {
            get
            {
                return _updateRequired;
            }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the ID at 0 and the flag false, so the category is Unknown until Read fills the
        /// fields in.
        /// </summary>
        public SecurityRight()
        {
        }

        public SecurityRight(ushort right, bool allowed)
        {
            _rightID = right;
            _allowed = allowed;
        }
        #endregion

        #region IDispose Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches every subscriber from both events, each loop working over a snapshot of the
        /// invocation list.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged is not null)
                {
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        UpdateStateChanged -= handler;
                }
                if (SecurityRightValueChanged is not null)
                {
                    foreach (SecurityRightValueChangedHandler handler in SecurityRightValueChanged.GetInvocationList().Cast<SecurityRightValueChangedHandler>())
                        SecurityRightValueChanged -= handler;
                }
            }
        }
        #endregion

        #region IDSISerializer Members
        private static readonly short FILEVER = 100;

        public void Read(ProjectReader reader)
        {
            // The version is consumed only to advance the reader, because version 100 is the only
            // layout this class writes.
            reader.ReadInt16();
            _rightID = reader.ReadUInt16();
            _allowed = reader.ReadBoolean();
        }

        /// <summary>
        /// Writes the fields in the order Read expects them. SecurityRightsCollection.Write adds
        /// the returned size into its own total.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(_rightID);
            writer.Write(_allowed);
            return 5;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Copies only the ID and the flag; subscribers and the update flag are not copied.
        /// </summary>
        public SecurityRight Clone()
        {
            return new SecurityRight(_rightID, _allowed);
        }

        /// <summary>
        /// An ID in the Unknown range skips every case and gets a right that is not allowed.
        /// </summary>
        public static SecurityRight GetDefaultRight(ushort rightID)
        {
            bool allowed = false;
            switch (GetRightType(rightID))
            {
                case RightsType.Project:
                    {
                        allowed = EnumHelper.GetDefaultBooleanValue((ProjectRights)rightID);
                        break;
                    }
                case RightsType.Menu:
                    {
                        allowed = EnumHelper.GetDefaultBooleanValue((MenuRights)rightID);
                        break;
                    }
                case RightsType.Toolbar:
                    {
                        allowed = EnumHelper.GetDefaultBooleanValue((ToolbarRights)rightID);
                        break;
                    }
                case RightsType.View:
                    {
                        allowed = EnumHelper.GetDefaultBooleanValue((ViewRights)rightID);
                        break;
                    }
                case RightsType.Panel:
                    {
                        allowed = EnumHelper.GetDefaultBooleanValue((PanelRights)rightID);
                        break;
                    }
                case RightsType.Database:
                    {
                        allowed = EnumHelper.GetDefaultBooleanValue((DatabaseRights)rightID);
                        break;
                    }
            }

            return new SecurityRight(rightID, allowed);
        }
        #endregion
    }
}
