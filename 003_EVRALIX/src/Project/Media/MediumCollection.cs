/*
 * Keeps an ordered list of Medium objects and folds their change notifications into one
 * collection-level update flag. Adding a medium subscribes the collection to that medium's
 * UpdateStateChanged, and removal unsubscribes it. When a medium reports UpdateRequired, the
 * collection's flag is raised, and the flag fires UpdateStateChanged only when its value actually
 * changes. The list is saved to and loaded from a binary project stream behind a short version
 * header, and can also be written as XML or filled one node at a time from XML. Dispose drops
 * every event subscriber and disposes each held medium.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Media {

    public sealed class MediumCollection : IDSISerializer, IDisposable {

        #region Events
        //occurs when collections or property changes internaly
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e) {
            if(UpdateStateChanged != null) {
                UpdateStateChanged(this, e);
            }
        }

        //occurs when the number of mediums in the collection changes
        public event EventHandler CollectionChanged;
        private void OnCollectionChanged(EventArgs e) {
            if(CollectionChanged != null) {
                CollectionChanged(this, e);
            }
        }
        #endregion

        #region UpdateSemantics
        private bool updateRequired = false;
        public bool UpdateRequired {
            get {
                return updateRequired;
            }
            set {
                if(updateRequired != value) {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Sets the field directly instead of going through the property, so no UpdateStateChanged
        /// is raised. Then each medium's flag is cleared back to front; the handler only reacts to
        /// a medium whose UpdateRequired is true.
        /// </summary>
        public void ResetUpdateRequired() {
            updateRequired = false;
            int i = media.Count;
            while(--i >= 0) {
                media[i].ResetUpdateRequired();
            }
        }
        #endregion

        /// <summary>
        /// Media added through this class's methods, or loaded by Read, get the collection's
        /// handler attached.
        /// </summary>
        private readonly List<Medium> media = new List<Medium>();

        public MediumCollection() {
        }

        #region IDisposable implementation

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removing each delegate releases every subscriber; the media are disposed, but the list
        /// keeps its entries.
        /// </summary>
        public void Dispose(bool disposing) {
            if(disposing) {
                // unsubscribe from events
                if(UpdateStateChanged != null) {
                    foreach(EventHandler item in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
                        UpdateStateChanged -= item;
                    }
                }
                if(CollectionChanged != null) {
                    foreach(EventHandler item in CollectionChanged.GetInvocationList().Cast<EventHandler>()) {
                        CollectionChanged -= item;
                    }
                }

                foreach(Medium item in media) {
                    item.Dispose();
                }
            }
        }

        #endregion

        /// <summary>
        /// Read-only, so that changes go through Add, Insert and Remove, which keep the handler
        /// subscriptions in step with the list.
        /// </summary>
        public Medium this[int index] {
            get {
                return media[index];
            }
        }

        /// <summary>
        /// Subscribes the new medium but raises neither CollectionChanged nor UpdateRequired.
        /// </summary>
        public void AddFromXml(MlReader reader, String NodeName) {
            Medium newMedium = reader.ReadClassData<Medium>(NodeName);
            newMedium.UpdateStateChanged += new EventHandler(Medium_UpdateStateChanged);
            media.Add(newMedium);
        }

        /// <summary>
        /// Only propagates the true state: a medium clearing its flag never clears the collection's
        /// flag, since other media may still need an update.
        /// </summary>
        void Medium_UpdateStateChanged(object sender, EventArgs e) {
            Medium notifier = sender as Medium;
            if(notifier != null && notifier.UpdateRequired) {
                UpdateRequired = true;
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer) {
            int count = media.Count;
            for(int i = 0; i < count; i++) {
                media[i].WriteXml(writer);
            }
        }

        public void Read(ProjectReader reader) {
            //read file ver and throw away
            reader.ReadInt16();
            // Fills the existing list in place.
            reader.ReadList(media);
            foreach(Medium item in media) {
                // Removing first keeps an already subscribed medium from getting the handler
                // twice; delegate removal matches by target and method, so a fresh delegate
                // instance removes the earlier one.
                item.UpdateStateChanged -= new EventHandler(Medium_UpdateStateChanged);
                item.UpdateStateChanged += new EventHandler(Medium_UpdateStateChanged);
            }
        }

        static readonly short FILEVER = 100;

        public int Write(ProjectWriter writer) {
            int size = 0;
            //write a header for this bit of data
            writer.Write(FILEVER);

            //write our bit
            size += writer.WriteList(media);

            // Adds the two header bytes to what WriteList returned, e.g. 40 becomes 42.
            return sizeof(short) + size;
        }

        #region List<Medium> wrapper

        public int Capacity {
            get {
                return media.Capacity;
            }
            set {
                media.Capacity = value;
            }
        }

        public int Count {
            get {
                return media.Count;
            }
        }


        public void Add(Medium medium) {
            Add(medium, true);//add and notify
        }

        /// <summary>
        /// With notify false, the medium is still subscribed and CollectionChanged still fires;
        /// only the UpdateRequired flag is skipped.
        /// </summary>
        public void Add(Medium medium, Boolean notify) {
            media.Add(medium);
            medium.UpdateStateChanged += new EventHandler(Medium_UpdateStateChanged);
            OnCollectionChanged(EventArgs.Empty);
            if(notify) {
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The events fire and the flag is set whether or not the medium was found; the return
        /// value tells the caller which.
        /// </summary>
        public Boolean Remove(Medium medium) {
            Boolean Result = media.Remove(medium);
            medium.UpdateStateChanged -= new EventHandler(Medium_UpdateStateChanged);
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
            return Result;
        }

        public void RemoveAt(int index) {
            // Fetched before removal so its handler can be detached; a bad index throws here,
            // before anything changes.
            Medium medium = this[index];
            media.RemoveAt(index);
            medium.UpdateStateChanged -= new EventHandler(Medium_UpdateStateChanged);
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        public Medium FindMediumByCaption(string caption) {
            int i = media.Count;
            // Searching from the end means that with duplicate captions the last match is
            // returned; null when none match.
            while(--i >= 0) {
                if(media[i].Caption == caption) {
                    return media[i];
                }
            }
            return null;
        }

        public int IndexOf(Medium medium) {
            return media.IndexOf(medium);
        }

        public void Insert(int index, Medium medium) {
            media.Insert(index, medium);
            medium.UpdateStateChanged += new EventHandler(Medium_UpdateStateChanged);
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        #endregion
    }
}
