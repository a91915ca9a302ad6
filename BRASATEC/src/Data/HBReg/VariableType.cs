/*
 * Column roles for variables, and the signature for type-change notifications.
 */
namespace BRASATEC.Data.HBReg
{
    public enum VariableType
    {
        IgnoredAttribute,
        PriceVariable,
        Attribute
    }

    public delegate void VariableTypeChangedHandler(int iVariable, VariableType eType);
}
