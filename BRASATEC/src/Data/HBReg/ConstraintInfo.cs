/*
 * Holds a model's constraint array and an enabled flag, and marks the object dirty whenever either
 * one actually changes. XML serialization goes through XmlConstraints as repeated Constraint
 * elements, while callers enumerate Constraints or index the array up to ConstraintCount.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BRASATEC.Application;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// A model's constraints and whether they are applied.
    /// </summary>
    public class ConstraintInfo : DirtyEventSource, IConstraintInfo
    {
        private bool bEnabled = false;
        private Constraint[] aConstraints = new Constraint[0];

        [XmlIgnore]
        public IEnumerable<Constraint> Constraints
        {
            get
            {
                return aConstraints;
            }
        }

        [XmlElement("Constraint")]
        public Constraint[] XmlConstraints
        {
            get
            {
                return aConstraints;
            }
            set
            {
                // The check compares by reference, so assigning a different array with the same
                // constraints still marks the object dirty.
                if (value != aConstraints)
                {
                    // XML reading hands null for an empty list.
                    aConstraints = value ?? new Constraint[0];
                    SetDirty();
                }
            }
        }

        #region IConstraintInfo Members

        public bool Enabled
        {
            get
            {
                return bEnabled;
            }
            set
            {
                // Setting the value it already has marks nothing dirty.
                if (value != bEnabled)
                {
                    bEnabled = value;
                    SetDirty();
                }
            }
        }

        public int ConstraintCount
        {
            get
            {
                return aConstraints.Length;
            }
        }

        public Constraint GetConstraint(int idx)
        {
            // idx must lie in 0..ConstraintCount-1, or the array's index check throws.
            return aConstraints[idx];
        }

        #endregion
    }
}
