/*
 * These are the license operations the forms and host call; each gives a CpsServiceResult.
 */
namespace CopyProtectSoftware
{
    public interface ICpsService
    {
        CpsServiceResult Activate(string email, string transCode, string name);
        CpsServiceResult Deactivate();
        CpsServiceResult Validate();
    }
}
