/*
 * Indexes scripts by the objects they are attached to. IDScriptList holds the scripts of one
 * scripted object, ordered by script ID, and IDScriptListCollection keeps one such list per
 * object, ordered by the object's ID. Adding a script to the collection files it under every
 * object in its ScriptObjects, and removing it takes it out of each of those lists, dropping any
 * list left empty. Every lookup uses the same lower-bound binary search over the sorted IDs. The
 * collection's CollectionChanged fires only when a list is created or dropped, not when a script
 * joins a list that already exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EVRALIX.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Scripting
{
    /// <summary>
    /// Kept in ascending ID order with no duplicate IDs, but only while changes go through Add and
    /// Remove; the indexer setter and the exposed List bypass that ordering.
    /// </summary>
    public class IDScriptList : IEnumerable<ObjectScript>, IDisposable
    {
        public event EventHandler CollectionChanged;
        void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }

        public IScriptedObject ScriptedObject { get; private set; }
        public List<ObjectScript> ObjectScripts { get; private set; }

        /// <summary>
        /// Starts with the given script in it, so a list is never created empty.
        /// </summary>
        public IDScriptList(IScriptedObject scriptedObject, ObjectScript objectScript)
        {
            ScriptedObject = scriptedObject;
            ObjectScripts = new List<ObjectScript> { objectScript };
        }

		#region IDisposable Members
		public void Dispose()
		{
    	    Dispose(true);

        	GC.SuppressFinalize(this); // Prevent the object from being placed into the
	        // finalization queue.
		}

		protected virtual void Dispose(bool disposing)
		{

			if (disposing)
			{
				if (CollectionChanged != null)
					foreach (EventHandler d in CollectionChanged.GetInvocationList())
						CollectionChanged -= d;
			}
		}
		#endregion
        public ObjectScript this[int index]
        {
            get { return ObjectScripts[index]; }
            // Replaces the entry directly, with no ordering check and no CollectionChanged event.
            set {
                ObjectScripts[index] = value;
            }
        }


        /// <summary>
        /// Finds the lower-bound position for the ID. For example, with IDs [2,5,9] and a new ID of
        /// 6: middle 1 holds 5, which is below 6, so first becomes 2; middle 2 holds 9, so max
        /// becomes 2; the script is inserted at index 2, giving [2,5,6,9].
        /// </summary>
        public void Add(ObjectScript objectScript)
        {
            int min = ObjectScripts.Count;
            int search = objectScript.ID;
            if (min == 0)
            {
                ObjectScripts.Add(objectScript);
                OnCollectionChanged(EventArgs.Empty);
                return;
            }
            int first = 0;
            int middle;
            int max = min;
            while (first < max) {
                // Adds half the gap to first instead of computing (first+max)/2, so large indexes
                // cannot overflow the sum.
                middle = first + ((max - first) / 2);
                if (ObjectScripts[middle].ID < search)
                    first = middle + 1;
                else
                    max = middle;
            }

            // A script whose ID is already present is ignored silently and raises no event; when
            // first equals min, every existing ID is smaller and the script is appended.
            if (first < min && ObjectScripts[first].ID == search) return;
            
            ObjectScripts.Insert(first, objectScript);

            OnCollectionChanged(EventArgs.Empty);
        }


       

        /// <summary>
        /// Matches by ID only, so it removes whichever stored script has the same ID as the
        /// argument; if no ID matches, nothing changes and no event is raised.
        /// </summary>
        public void Remove(ObjectScript objectScript)
        {
            int min = ObjectScripts.Count;
            int search = objectScript.ID;
            if (min == 0) return;
            int first = 0;
            int middle;
            int max = min;
            while (first < max)
            {
                middle = first + ((max - first) / 2);
                if (ObjectScripts[middle].ID < search)
                    first = middle + 1;
                else
                    max = middle;
            }

            if (first < min && ObjectScripts[first].ID == search)
            { 
                ObjectScripts.RemoveAt(first);
                OnCollectionChanged(EventArgs.Empty);
            }
        }
    
        public int Count { get { return ObjectScripts.Count; } }
        public int Capacity
        {
            get { return ObjectScripts.Capacity; }
            set { ObjectScripts.Capacity = value; }
        }

        #region IEnumerable Members

        public IEnumerator<ObjectScript> GetEnumerator()
        {
            return ObjectScripts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ObjectScripts.GetEnumerator();
        }

        #endregion

        #region IEnumerable<ObjectScript> Members

        IEnumerator<ObjectScript> IEnumerable<ObjectScript>.GetEnumerator()
        {
            return ObjectScripts.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// One IDScriptList per scripted object, kept in ascending order of the object's ID.
    /// </summary>
    public class IDScriptListCollection : IEnumerable<IDScriptList>, IDisposable
    {
        public event EventHandler CollectionChanged;
        void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }

        public List<IDScriptList> IDScriptLists { get; private set; } = new List<IDScriptList>();

        public IDScriptListCollection()
        {
        }

		#region IDisposable Members
		public void Dispose()
		{
    	    Dispose(true);

        	GC.SuppressFinalize(this); // Prevent the object from being placed into the
	        // finalization queue.
		}

		public void Dispose(bool disposing)
		{

			if (disposing)
			{
				if (CollectionChanged != null)
					foreach (EventHandler d in CollectionChanged.GetInvocationList())
						CollectionChanged -= d;
			}
		}
		#endregion

        public IDScriptList this[int index]
        {
            get { return IDScriptLists[index]; }
            set {
                IDScriptLists[index] = value;
            }
        }


        /// <summary>
        /// Example: lists keyed by objects [3,7], and a script attached to objects 7 and 4. Object
        /// 7 is found at index 1 and the script joins that list; object 4 is not found, its lower
        /// bound is 1, so a new list is inserted there, giving [3,4,7].
        /// </summary>
        public void Add(ObjectScript objectScript)
        {
            // Collects changes across all attached objects so the event fires at most once per
            // call.
            bool collectionChanged = false;
            //ObjectScripts as List to sort them to be parented to correct item search quickly for the correct list to add it to.
            foreach (IScriptedObject so in objectScript.ScriptObjects)
            {


                int min = IDScriptLists.Count;
                int search = so.ID;
                if (min == 0)
                {
                    collectionChanged = true;
                    IDScriptLists.Add(new IDScriptList(so, objectScript));
                }
                else
                {

                    int first = 0;
                    int middle;
                    int max = min;
                    while (first < max)
                    {
                        middle = first + ((max - first) / 2);
                        if (IDScriptLists[middle].ScriptedObject.ID < search)
                            first = middle + 1;
                        else
                            max = middle;
                    }

                    if (first < min && IDScriptLists[first].ScriptedObject.ID == search)
                    {
                        // Joining an existing list leaves the collection's flag unset; only that
                        // list's own CollectionChanged fires.
                        IDScriptLists[first].Add(objectScript);
                    }
                    else
                    {
                        collectionChanged = true;
                        IDScriptLists.Insert(first, new IDScriptList(so, objectScript));
                    }
                }
            }
            if (collectionChanged) OnCollectionChanged(EventArgs.Empty);
        }

        public void Remove(ObjectScript objectScript)
        {
            bool collectionChanged = false;
            foreach (IScriptedObject so in objectScript.ScriptObjects)
            {
                int min = IDScriptLists.Count;
                int search = so.ID;
                // Once no lists are left, none of the remaining objects can match, so the loop
                // stops.
                if (min == 0) break;
                int first = 0;
                int middle;
                int max = min;
                while (first < max)
                {
                    middle = first + ((max - first) / 2);
                    if (IDScriptLists[middle].ScriptedObject.ID < search)
                        first = middle + 1;
                    else
                        max = middle;
                }

                // Removes the script from the list of each object it is attached to, and drops a
                // list that is left empty.
                if (first < min && IDScriptLists[first].ScriptedObject.ID == search)
                {
                    IDScriptList list = IDScriptLists[first];
                    list.Remove(objectScript);
                    if (list.Count == 0)
                    {
                        IDScriptLists.RemoveAt(first);
                        collectionChanged = true;
                    }
                }
            }
            // The event reports only dropped lists; removals that leave a list non-empty do not
            // raise it.
            if (collectionChanged) OnCollectionChanged(EventArgs.Empty);
        }

        public int Count { get { return IDScriptLists.Count; } }
        public int Capacity
        {
            get { return IDScriptLists.Capacity; }
            set { IDScriptLists.Capacity = value; }
        }

        #region IEnumerable Members

        public IEnumerator<IDScriptList> GetEnumerator()
        {
            return IDScriptLists.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return IDScriptLists.GetEnumerator();
        }

        #endregion

        #region IEnumerable<IDScriptList> Members

        IEnumerator<IDScriptList> IEnumerable<IDScriptList>.GetEnumerator()
        {
            return IDScriptLists.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns a new list holding the object's scripts in ID order, or an empty list if the
        /// object has no entry; it never returns null, and changing the result leaves the stored
        /// list unchanged.
        /// </summary>
        public List<ObjectScript> FindScripts(IScriptedObject scripedObject)
        {
            List<ObjectScript> scripts = new List<ObjectScript>();
            int min = IDScriptLists.Count;
            if (min == 0) return scripts;
            int first = 0;
            int middle;
            int search = scripedObject.ID;
            int max = min;
            while (first < max)
            {
                middle = first + ((max - first) / 2);
                if (IDScriptLists[middle].ScriptedObject.ID < search)
                    first = middle + 1;
                else
                    max = middle;
            }

            if (first < min && IDScriptLists[first].ScriptedObject.ID == search)
            {
                scripts.AddRange(IDScriptLists[first].ObjectScripts);

            }
                
            return scripts;
        }

        /// <summary>
        /// Returns the first script, in ID order, whose ScriptAction has the requested type;
        /// scripts with a null ScriptAction never match. Returns null when the object has no list
        /// or no script matches.
        /// </summary>
        public ObjectScript FindScript(IScriptedObject scripedObject, ScriptActionType type)
        {
            int min = IDScriptLists.Count;
            if (min == 0) return null;

            int first = 0;
            int middle;
            int search = scripedObject.ID;
            int max = min;
            while (first < max)
            {
                middle = first + ((max - first) / 2);
                if (IDScriptLists[middle].ScriptedObject.ID < search)
                    first = middle + 1;
                else
                    max = middle;
            }

            if (first < min && IDScriptLists[first].ScriptedObject.ID == search)
            {
                return IDScriptLists[first].ObjectScripts.Find(oscript => oscript.ScriptAction?.ScriptActionType == type);

            }
            return null;
        }

    }

  
}
