using System;
using System.Xml.Serialization;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// A monotonic constraint on a model's estimates; variables are named by variable spec ID.
    /// </summary>
    [XmlInclude(typeof(PartWorthConstraint))]
    [XmlInclude(typeof(LinearZeroConstraint))]
    [XmlInclude(typeof(TwoLinearsConstraint))]
    public abstract class Constraint
    {
        public abstract ConstraintType Type { get; }

        /// <summary>
        /// Readable text for the report, e.g. "Price_2 > Price_3".
        /// </summary>
        public abstract string ToString(IVariableInfo varinfo, IConstraintDataProvider provider);

        /// <summary>
        /// The label of the variable that a spec codes. Build names the constant by the empty GUID,
        /// and leaves out constraints whose spec is no longer in the model.
        /// </summary>
        protected static string GetVariableLabel(string strID, IVariableInfo varinfo, IConstraintDataProvider provider)
        {
            if (strID == Guid.Empty.ToString())
            {
                return "Constant";
            }
            if (!provider.ContainsVariableSpec(strID))
            {
                return "(not in model)";
            }
            int iVariable = -1;
            AttributeCodingMethod eCoding = AttributeCodingMethod.PartWorth;
            provider.GetVariableSpec(strID, ref iVariable, ref eCoding);
            return varinfo.GetVariableLabel(iVariable);
        }

        protected static string ToSymbol(ConstraintComparator eComparator)
        {
            return eComparator == ConstraintComparator.GreaterThan ? ">" : "<";
        }
    }
}
