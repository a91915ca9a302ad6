/*
 * Declares IRollbackManager, an interface with no members.
 */
namespace BRASATEC.Application
{
    public interface IRollbackManager
    {
    }
}
