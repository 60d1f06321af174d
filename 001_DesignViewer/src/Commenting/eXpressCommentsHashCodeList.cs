/*
 * Holds every model comments object whose ModelID hashes to one value. This lets the collection
 * sort buckets by HashCode and still tell colliding IDs apart by comparing the full ModelID. The
 * bucket owns its models: it subscribes to each one's UpdateStateChanged, re-raises changes
 * through its own UpdateStateChanged, and disposes them in Dispose. StableHash supplies the
 * HashCode used both when a bucket is built and when the collection searches for one. WriteXml
 * emits a CommentsHashList element, and InitializeReader plus Import rebuild it.
 */
using EVRALIX.Project;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DesignViewer.Commenting
{
    public class eXpressCommentsHashCodeList : IXmlReaderPreProcess, IDisposable, IEnumerable<eXpressComments>
    {
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Holds an int from StableHash widened to long. The collection's binary searches rely on
        /// it equalling the hash of every ModelID in the bucket.
        /// </summary>
        public long HashCode { get; private set; }

        private readonly List<eXpressComments> comments = new List<eXpressComments>();
        public int Count
        {
            get { return comments.Count; }
        }

        public bool MoreThanOne
        {
            get { return (comments.Count > 1); }
        }

        /// <summary>
        /// Unlike the collection's flag, this setter raises UpdateStateChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        private bool updateRequired;
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Writes backing fields only, so resetting raises no event here or in the models.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (eXpressComments comment in comments)
            {
                comment.ResetUpdateRequired();
            }
        }

        public eXpressComments? FirstComments
        {
            get
            {
                if (comments.Count == 0) { return null; }
                return comments[0];
            }
        }

        internal bool ContainsComments
        {
            get { return comments.Count > 0; }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a bad index, whereas the collection's bucket
        /// indexer returns null.
        /// </summary>
        public eXpressComments this[int index]
        {
            get { return comments[index]; }
        }

        /// <summary>
        /// Used by the XML reader. HashCode is then set by InitializeReader and recomputed from
        /// each model Import reads.
        /// </summary>
        public eXpressCommentsHashCodeList()
        {
        }

        /// <summary>
        /// Builds a bucket around its first model, hashing that model's ModelID. A blank ID gives
        /// 0.
        /// </summary>
        public eXpressCommentsHashCodeList(eXpressComments expressComments)
        {
            HashCode = CalculateHashCode(expressComments);
            comments.Add(expressComments);
            expressComments.UpdateStateChanged += Comments_UpdateStateChanged;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// All subscribers are dropped first, so disposal does not notify the collection. Each held
        /// model is then unhooked and disposed, so a bucket must not be disposed while its models
        /// are still used elsewhere.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }

                foreach (var comment in comments)
                {
                    comment.UpdateStateChanged -= Comments_UpdateStateChanged;
                    comment.Dispose();
                }
                comments.Clear();
            }
        }
        private void Comments_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        /// <summary>
        /// Returns 0 for a null object or a blank ModelID; the collection's Add treats 0 as not
        /// storable.
        /// </summary>
        public 
        static long CalculateHashCode(eXpressComments expressComments)
        {
            if (string.IsNullOrWhiteSpace(expressComments?.ModelID))
            {
                return  0;
            }
            return StableHash(expressComments.ModelID);
        }
        /// <summary>
        /// Deterministic polynomial hash over the UTF-16 characters: start at 17, multiply by 31
        /// and add each character, wrapping on overflow instead of throwing. For "AB": 17*31+65 =
        /// 592, then 592*31+66 = 18418. Unlike string.GetHashCode, the result is the same in every
        /// process.
        /// </summary>
        internal static int StableHash(string text)
        {
            unchecked
            {
                int hash = 17;
                foreach (char c in text)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }
        /// <summary>
        /// A model whose ModelID is already present is ignored, so at most one object per ModelID
        /// is kept. A newly added model is hooked and flags the bucket.
        /// </summary>
        public void AddIfRequired(eXpressComments expressComments)
        {
            if (!Contains(expressComments))
            {
                comments.Add(expressComments);
                expressComments.UpdateStateChanged += Comments_UpdateStateChanged;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Compares ModelIDs with ordinal, case-sensitive equality. A blank ModelID is never
        /// reported as present.
        /// </summary>
        public bool Contains(eXpressComments expressComments)
        {
            if (string.IsNullOrWhiteSpace(expressComments?.ModelID))
            {
                return false;
            }

            foreach (eXpressComments comment in comments)
            {
                if (comment.ModelID == expressComments.ModelID)
                {
                    return true;
                }
            }
            return false;
        }
        public eXpressComments? Find(string modelID)
        {
            if (string.IsNullOrWhiteSpace(modelID))
            {
                return null;
            }
            foreach (eXpressComments comment in comments)
            {
                if (comment.ModelID == modelID)
                {
                    return comment;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches from the end and removes the first entry with the same ModelID, which need not
        /// be the same object. The entry is unhooked but not disposed, and the caller decides
        /// whether an emptied bucket goes.
        /// </summary>
        public bool Remove(eXpressComments expressComments)
        {
            if (expressComments == null) { return false; }
            int index = comments.Count;
            while (--index >= 0)
            {
                if (comments[index].ModelID == expressComments.ModelID)
                {
                    comments[index].UpdateStateChanged -= Comments_UpdateStateChanged;
                    comments.RemoveAt(index);
                    UpdateRequired = true;
                    return true;
                }
            }
            return false;
        }

        public void InitializeReader(MlReader reader)
        {
            // Reads the stored attribute as an int before the child nodes are imported.
            HashCode = reader.ReadAttributeIntValue("HashCode");
        }
        public bool Import(MlReader reader, string NodeName)
        {
            // Only children named RedLines, with a capital L, are taken. Each is added without the
            // ModelID check that AddIfRequired makes.
            if (NodeName.Equals("RedLines"))
            {
                eXpressComments? comments = reader.ReadClassData<eXpressComments>(NodeName);
                if (comments != null)
                {
                    this.comments.Add(comments);
                    comments.UpdateStateChanged += Comments_UpdateStateChanged;
                    // The stored HashCode may come from another hash, so it is recomputed from
                    // the ModelID that lookups hash.
                    HashCode = CalculateHashCode(comments);
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        public void WriteXml(XmlWriter writer, ProjectData design)
        {
            // The bucket and each held model are written in list order under one CommentsHashList
            // element.
            writer.WriteStartElement("CommentsHashList");
            // InitializeReader reads this attribute back; Import then recomputes it.
            writer.WriteAttributeString("HashCode", this.HashCode.ToString());
            foreach (eXpressComments comment in comments)
            {
                comment.WriteXml(writer, design);
            }
            writer.WriteEndElement();
        }

        public IEnumerator<eXpressComments> GetEnumerator()
        {
            return comments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return comments.GetEnumerator();
        }
    }
}
