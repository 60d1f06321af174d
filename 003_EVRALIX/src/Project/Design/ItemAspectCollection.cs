/*
 * Keeps a design's item aspects in a sorted ID list, tracks whether anything changed since the
 * last reset, and reads and writes the aspects as XML. Aspects added through Add, AddNew or Import
 * get a handler on their UpdateStateChanged event that sets UpdateRequired, so a change in one
 * aspect marks the whole collection. Remove, RemoveAt and Clear detach that handler. Structural
 * changes raise CollectionChanged, and every set of UpdateRequired raises UpdateStateChanged.
 */
using EVRALIX.Project.IDs;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Design
{
    public sealed class ItemAspectCollection : IDs.SortedIIDList<ItemAspect>, Xml.IXmlReader, IDisposable
    {
        /// <summary>
        /// Dirty flag for the collection. Writing it through the property raises
        /// UpdateStateChanged, while ResetUpdateRequired writes the field directly and raises
        /// nothing.
        /// </summary>
        private bool updateRequired;

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event EventHandler? CollectionChanged;
        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public bool UpdateRequired
        {
            get => updateRequired;
            // Raises the event on every assignment, even when the value does not change.
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears this flag and each aspect's own flag without notifying subscribers.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach(ItemAspect itemAspect in this.List)
            {
                itemAspect.ResetUpdateRequired();
            }
        }

        public ItemAspectCollection()
            : base()
        {
            this.updateRequired = false;
        }

        public ItemAspectCollection(int capacity)
            : base(capacity)
        {
            this.updateRequired = false;
        }

        public ItemAspectCollection(List<ItemAspect> aspects)
            : base(aspects)
        {
            this.updateRequired = false;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing when disposing is false.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe to all event handlers
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a separate array, so removing handlers while
                    // looping over it is allowed.
                    foreach (EventHandler eventHandler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= eventHandler;
                    }
                }
                if (CollectionChanged != null)
                {
                    foreach (EventHandler eventHandler in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectionChanged -= eventHandler;
                    }
                }

                // Dispose all item aspects
                foreach (ItemAspect itemAspect in List)
                {
                    itemAspect.Dispose();
                }
                List.Clear();
            }
        }
        /// <summary>
        /// Only "ItemAspect" nodes are handled. Any other name returns false and adds nothing. The
        /// aspect goes straight into List, bypassing Add, so neither CollectionChanged nor
        /// UpdateRequired is touched.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ItemAspect"))
            {
                ItemAspect itemAspect = reader.ReadClassData<ItemAspect>(NodeName);

                itemAspect.UpdateStateChanged += ItemAspect_UpdateStateChanged;
                List.Add(itemAspect);
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ItemAspects");
            foreach (ItemAspect itemAspect in List)
            {
                itemAspect.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns one more than the highest ID at or above IDType.ItemAspects, or that base itself
        /// if no ID reaches it. Example: with base B and IDs B and B+4, the result is B+5. An empty
        /// list gives B.
        /// </summary>
        public int NextID
        {
            get
            {
                int nextID = IDType.ItemAspects;
                foreach (ItemAspect itemAspect in List)
                {
                    if(itemAspect.ID >= nextID)
                    {
                        nextID = itemAspect.ID + 1;
                    }
                }
                return nextID;
            }
        }

        /// <summary>
        /// The handler is attached and events are raised whatever base.Add returns.
        /// CollectionChanged fires before the flag is set.
        /// </summary>
        public override bool Add(ItemAspect itemAspect)
        {
            bool success = base.Add(itemAspect);
            itemAspect.UpdateStateChanged += ItemAspect_UpdateStateChanged;
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
            return success;
        }
        /// <summary>
        /// Unlike Add, no aspect handler is attached here.
        /// </summary>
        public override void AddRange(IEnumerable<ItemAspect> collection)
        {
            base.AddRange(collection);
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        /// <summary>
        /// The parameterless Clear disposes the removed aspects.
        /// </summary>
        public override void Clear()
        {
            Clear(true);
        }
        /// <summary>
        /// With dispose false, handlers are detached but the aspects stay undisposed.
        /// </summary>
        public void Clear(bool dispose)
        {
            foreach (ItemAspect itemAspect in List)
            {
                itemAspect.UpdateStateChanged -= ItemAspect_UpdateStateChanged;
                if(dispose)
                    itemAspect.Dispose();
            }
            List.Clear();
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
        /// <summary>
        /// Forwards any aspect's change notification to the collection's flag.
        /// </summary>
        private void ItemAspect_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        public ItemAspect AddNew(string name)
        {
            // The new ID comes from NextID, so it follows the current highest ID.
            ItemAspect itemAspect = new ItemAspect(NextID, name);
            Add(itemAspect);
            UpdateRequired = true;
            return itemAspect;
        }

        /// <summary>
        /// The removed aspect is not disposed, unlike in RemoveAt.
        /// </summary>
        public override bool Remove(ItemAspect aspect)
        {
            bool success = base.Remove(aspect);
            aspect.UpdateStateChanged -= ItemAspect_UpdateStateChanged;
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
            return success;
        }

        /// <summary>
        /// An out-of-range index returns silently, raising no events and leaving the flag
        /// unchanged.
        /// </summary>
        public override void RemoveAt(int index)
        {
            if (index < 0 || index >= List.Count)
            {
                return;
            }
            ItemAspect itemAspect = List[index];
            itemAspect.UpdateStateChanged -= ItemAspect_UpdateStateChanged;
            // The aspect is disposed before it leaves the list.
            itemAspect.Dispose();
            List.RemoveAt(index);

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;

        }
    }
}
