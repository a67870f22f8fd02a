/*
 * Three kinds, numbered zero to two, for classifying patch errors.
 */
namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    public enum PatchErrorType
    {
        Generic = 0,
        Application = 1,
        ApplicationSuccess = 2,
    }
}
