using System;
using System.Collections.Generic;

namespace EVRALIX.Project
{
    /// <summary>
    /// An object that tracks whether it changed since it was loaded or saved: setting UpdateRequired
    /// to a new value raises UpdateStateChanged.
    /// </summary>
    public abstract class UpdatableObject
    {
        private bool updateRequired;

        public event EventHandler UpdateStateChanged;

        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    UpdateStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public virtual void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        /// <summary>
        /// Stores a changed value and marks the object changed.
        /// </summary>
        protected void SetField<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Drops the UpdateStateChanged handlers, as disposing does.
        /// </summary>
        protected void ClearUpdateStateChanged()
        {
            UpdateStateChanged = null;
        }
    }
}
