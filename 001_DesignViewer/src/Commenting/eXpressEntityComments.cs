/*
 * Holds a list of comments under one hash value, which the single-comment constructor takes from
 * that comment's primary element ID, and forwards their change notifications. Every comment added
 * by the constructor, AddIfRequired or Import is subscribed to Comment_UpdateStateChanged, so a
 * change in any comment sets UpdateRequired and raises UpdateStateChanged here. SetFound and
 * PurgeNotFound let a caller clear the found flag on all comments and later remove and dispose
 * those left unmarked. InitializeReader and Import read the list back from the element that
 * WriteXml writes.
 */
using EVRALIX.Project.Design;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

#nullable enable

namespace DesignViewer.Commenting
{
	public class eXpressEntityComments : IXmlReaderPreProcess, IDisposable, IEnumerable<eXpressComment>
	{
		public event EventHandler? UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e) => UpdateStateChanged?.Invoke(this, e);

		public long HashCode { get; private set; }

		private readonly List<eXpressComment> comments = [];

		public int Count => comments.Count;
		public bool MoreThanOne => comments.Count > 1;

		private bool updateRequired = false;
		/// <summary>
		/// The setter raises UpdateStateChanged on every assignment, even when the value does not
		/// change.
		/// </summary>
		public bool UpdateRequired 
		{
			get => updateRequired;
			set 
			{
				updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clears the flag through the field, so no event is raised, and also resets each comment's
		/// own flag.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
			foreach (eXpressComment comment in comments)
				comment.ResetUpdateRequired();
		}
																			 
		public eXpressComment? FirstComment => comments.Count == 0 ? null : comments[0];
		
		internal bool ContainsComments => comments.Count > 0;

		public eXpressComment this[int index] => comments[index];

		public eXpressEntityComments()
		{
		}

		public eXpressEntityComments(eXpressComment comment)
		{
			// A comment with no primary element gives a hash of 0.
			HashCode = CalculateHashCode(comment);

			comments.Add(comment);

			comment.UpdateStateChanged += Comment_UpdateStateChanged;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Does nothing when disposing is false. Otherwise it detaches all outside handlers, then
		/// unsubscribes, disposes and drops each comment.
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

				foreach (eXpressComment comment in comments)
				{
					comment.UpdateStateChanged -= Comment_UpdateStateChanged;
					comment.Dispose();
				}
				comments.Clear();
			}
		}

		private void Comment_UpdateStateChanged(object? sender, EventArgs e) => UpdateRequired = true;

		public static long CalculateHashCode(eXpressComment comment) => comment.PrimaryElement?.ElementID ?? 0;

		public void AddIfRequired(eXpressComment comment)
		{
			// Contains is false for a comment without a primary element, so such a comment is
			// always appended, even if it is already in the list.
			if (!Contains(comment))
			{
				comments.Add(comment);
				comment.UpdateStateChanged += Comment_UpdateStateChanged;
				UpdateRequired = true;
			}
		}

		public void Remove(eXpressComment comment)
		{
			// A comment without a primary element is never removed.
			if (Contains(comment))
			{
				comment.UpdateStateChanged -= Comment_UpdateStateChanged;
				comments.Remove(comment);
				UpdateRequired = true;
			}
		}
		
		public bool Contains(eXpressComment comment)
		{
			if (comment?.PrimaryElement is null)
				return false;

			foreach (eXpressComment existingComment in comments)
				if (existingComment.Equals(comment))
					return true;

			return false;
		}

		public eXpressComment? FindByFieldName(string? fieldName)
		{
			foreach (eXpressComment comment in comments)
			{
				// A blank field name matches the first comment that has no proposed value. For
				// fieldName "" and comments [A with FieldName "x", B with no proposed value], B is
				// returned.
				if (string.IsNullOrWhiteSpace(fieldName) && comment.ProposedValue is null)
					return comment;
					
				if (comment.ProposedValue is not null && comment.ProposedValue.FieldName == fieldName)
					return comment;
			}

			return null;
		}

		public List<eXpressComment> FindAll(int elementID)
		{
			List<eXpressComment> list = [];

			foreach (eXpressComment comment in comments)
				if (comment.PrimaryElement?.ElementID == elementID)
					list.Add(comment);

			return list;
		}

		public void UpdateData(eXpressComment newComment)
		{
			// CopyData is called for every equal comment, not only the first.
			foreach (eXpressComment comment in comments)
				if (comment.Equals(newComment))
					newComment.CopyData(comment);
		}

		internal void SetFound(bool found)
		{
			foreach (eXpressComment comment in comments)
				comment.FoundComment = found;
		}

		internal void PurgeNotFound()
		{
			eXpressComment comment;

			// The loop walks backwards so that RemoveAt does not shift entries it has not visited
			// yet. UpdateRequired is set once for each removal.
			int index = comments.Count;
			while (--index >= 0)
			{
				comment = comments[index];
				if (!comment.FoundComment)
				{
					comment.UpdateStateChanged -= Comment_UpdateStateChanged;
					comment.Dispose();
					comments.RemoveAt(index);
					UpdateRequired = true;
				}
			}
		}

		public void InitializeReader(MlReader reader)
		{
			// The attribute is read as an int, although HashCode holds a long.
			HashCode = reader.ReadAttributeIntValue("HashCode");
		}

		public bool Import(MlReader reader, string NodeName)
		{
			// Other node names return false. A Comment node returns true even when no comment
			// could be read, and importing does not set UpdateRequired.
			if (NodeName.Equals("Comment"))
			{
				eXpressComment? comment = reader.ReadClassData<eXpressComment>(NodeName);
				if (comment is not null)
				{
					comments.Add(comment);
					comment.UpdateStateChanged += Comment_UpdateStateChanged;
				}
			}
			else
				return false;

			return true;
		}

		public void WriteXml(XmlWriter writer, DesignComments designComments)
		{
			// InitializeReader and Import read back the HashCode attribute and the child comments
			// written here.
			writer.WriteStartElement("CommentHashList");
			writer.WriteAttributeString("HashCode", HashCode.ToString());

			foreach (eXpressComment comment in comments)
				comment.WriteXml(writer, designComments);

			writer.WriteEndElement();
		}


		public IEnumerator<eXpressComment> GetEnumerator()
		{
			return comments.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return comments.GetEnumerator();
		}
	}
}
