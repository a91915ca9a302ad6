/*
 * How building one respondent ended; Success and Invalid alias two values.
 */
namespace BRASATEC.Analysis.HBReg.Build
{
    public enum BuildRespondentResponse
    {
        OK,
        Success = OK,
        NoneLeft,
        RejectedByRespFilter,
        Invalid = RejectedByRespFilter
    }
}
