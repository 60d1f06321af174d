/*
 * Declares added, changed and removed handler delegate types, each taking a sender and
 * FolderObjectArgs.
 */
namespace EVRALIX.Collections.SelectedObjects
{
    public delegate void FolderObjectAddedHandler(object sender, FolderObjectArgs e);
    public delegate void FolderObjectChangedHandler(object sender, FolderObjectArgs e);
    public delegate void FolderObjectRemovedHandler(object sender, FolderObjectArgs e);
}
