/*
 * Wraps a list of Redline objects and subscribes to each one's UpdateStateChanged, so a redline
 * that becomes dirty marks the collection dirty. Add, Insert, Remove and RemoveAt keep those
 * subscriptions in step with the list and set UpdateRequired. Storage is either XML, where each
 * redline writes itself and AddFromXml takes one per node, or binary with a version prefix.
 * ResetUpdateRequired clears the collection's flag and each redline's flag.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Instructions;

public sealed class RedlineCollection : IDSISerializer, IDisposable {
	private static readonly short FILEVER = 100;

	private readonly List<Redline> redlines = [];



	private bool updateRequired;
	/// <summary>
	/// Read-only; to replace an item, use RemoveAt and Insert so the subscriptions stay matched.
	/// </summary>
	public Redline this[int index] => redlines[index];

	public event EventHandler? UpdateStateChanged;

	private void OnUpdateStateChanged(EventArgs e) {
		UpdateStateChanged?.Invoke(this, e);
	}

	public bool UpdateRequired {
		get => updateRequired;
		set {
			if (updateRequired != value) {
				updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}
	}

	public void ResetUpdateRequired() {
		// Cleared without raising UpdateStateChanged.
		updateRequired = false;

		for (int index = redlines.Count; --index >= 0;) {
			redlines[index].ResetUpdateRequired();
		}
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public void Dispose(bool disposing) {
		if (disposing && UpdateStateChanged != null) {
			foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
				UpdateStateChanged -= del;
			}
		}
	}

	public void AddFromXml(MlReader reader, string NodeName) {
		// Adds without setting UpdateRequired, so loading does not mark the collection dirty.
		Redline rl = reader.ReadClassData<Redline>(NodeName);
		rl.UpdateStateChanged += Redline_UpdateStateChanged;
		redlines.Add(rl);
	}

	private void Redline_UpdateStateChanged(object? sender, EventArgs e) {
		// Only a change to true passes up; a redline that clears its own flag leaves the
		// collection flag as it is.
		if (sender is Redline rl && rl.UpdateRequired) {
			UpdateRequired = true;
		}
	}

	/// <summary>
	/// Writes no wrapper element; each redline writes its own element directly to the caller's
	/// writer.
	/// </summary>
	public void WriteXml(XmlWriter writer) {
		int count = redlines.Count;

		for (int i = 0; i < count; i++) {
			redlines[i].WriteXml(writer);
		}
	}

	public void Read(ProjectReader reader) {
		reader.ReadInt16();

		reader.ReadList(redlines);

		foreach (Redline rl in redlines) {
			// Unsubscribing first keeps the handler from being attached twice to a redline that
			// was already hooked.
			rl.UpdateStateChanged -= Redline_UpdateStateChanged;
			rl.UpdateStateChanged += Redline_UpdateStateChanged;
		}
	}

	public int Write(ProjectWriter writer) {
		int len = 0;

		writer.Write(FILEVER);

		len += writer.WriteList(redlines);

		// 2 bytes for the version short plus the length reported by WriteList.
		return len + 2;
	}

	#region List functionality
	public int Capacity {
		get => redlines.Capacity;
		set => redlines.Capacity = value;
	}

	public int Count => redlines.Count;

	public void Add(Redline redline) => Add(redline, true);

	public void Add(Redline redline, bool notify) {
		redlines.Add(redline);
		redline.UpdateStateChanged += Redline_UpdateStateChanged;
		UpdateRequired = true;

		if (notify) {
			UpdateRequired = true;
		}
	}

	public bool Remove(Redline redline) {
		bool removed = redlines.Remove(redline);

		// Unhooks the handler so the removed redline no longer marks this collection.
		redline.UpdateStateChanged -= Redline_UpdateStateChanged;
		UpdateRequired = true;

		return removed;
	}

	public void RemoveAt(int index) {
		Redline redline = redlines[index];
		redlines.RemoveAt(index);
		redline.UpdateStateChanged -= Redline_UpdateStateChanged;

		UpdateRequired = true;
	}

	public int IndexOf(Redline redline) => redlines.IndexOf(redline);

	public void Insert(int index, Redline redline) {
		redlines.Insert(index, redline);
		redline.UpdateStateChanged += Redline_UpdateStateChanged;
		UpdateRequired = true;
	}

	#endregion
}
