/*
 * Carries settable used-volume data, an employee flag and the installed licence together.
 */
namespace Lanlavik.Progiciel.Data.Licence.CheckVolumes
{
    internal interface ICheckUsedVolumesData
    {
        UsedVolumesData UsedVolumesData { get; set; }
        bool IsEmployee { get; set; }
        InstalledLicence Licence { get; set; }
    }
}
