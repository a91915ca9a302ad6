/*
 * Discrete is another name for Categorical and shares its value.
 */
namespace BRASATEC.Data.HB
{
    public enum CovariateType
    {
        Continuous,
        Categorical,
        Discrete = Categorical
    }
}
