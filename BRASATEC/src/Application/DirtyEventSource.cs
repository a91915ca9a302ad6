/*
 * Tracks whether an object has unsaved changes. It raises DirtyChanged on every SetDirty or
 * ClearDirty call, even when the flag already held that value.
 */
using System.Xml.Serialization;

namespace BRASATEC.Application
{
    /// <summary>
    /// The dirty flag and its event, shared by the project's parameter objects.
    /// </summary>
    public abstract class DirtyEventSource : ISupportDirtyEvents
    {
        #region ISupportDirtyEvents Members

        public event DirtyEventHandler DirtyChanged;

        private bool bIsDirty = false;
        /// <summary>
        /// XmlIgnore keeps the flag out of the object's serialized XML.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty { get { return bIsDirty; } }
        public void SetDirty()
        {
            bIsDirty = true;
            if (DirtyChanged != null)
                DirtyChanged(this, DirtyEventArgs.Dirty);
        }
        public void ClearDirty()
        {
            bIsDirty = false;
            if (DirtyChanged != null)
                DirtyChanged(this, DirtyEventArgs.NotDirty);
        }

        #endregion
    }
}
