/*
 * Sets out the contract for unsaved changes: an object exposes IsDirty, can be set dirty or
 * cleared, and raises DirtyChanged with arguments that carry the new state.
 */
using System;

namespace BRASATEC.Application
{
    public delegate void DirtyEventHandler(object sender, DirtyEventArgs e);

    public class DirtyEventArgs : EventArgs
    {
        /// <summary>
        /// These are shared instances, so raisers need not allocate arguments for each event; they
        /// cannot be altered because the IsDirty setter is private.
        /// </summary>
        public static readonly DirtyEventArgs Dirty = new DirtyEventArgs(true);
        public static readonly DirtyEventArgs NotDirty = new DirtyEventArgs(false);

        public DirtyEventArgs(bool bIsDirty)
        {
            IsDirty = bIsDirty;
        }

        public bool IsDirty { get; private set; }
    }

    /// <summary>
    /// An object that tracks unsaved changes and reports them.
    /// </summary>
    public interface ISupportDirtyEvents
    {
        event DirtyEventHandler DirtyChanged;
        bool IsDirty { get; }
        void SetDirty();
        void ClearDirty();
    }
}
