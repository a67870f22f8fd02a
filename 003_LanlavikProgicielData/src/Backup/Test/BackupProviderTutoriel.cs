using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using System;
using System.Linq;
using System.IO;

namespace Lanlavik.Progiciel.Data.Backup.Test
{
    /// <summary>
    /// The attribute Guid and GuidOfThisProvider are the same value and must be changed together.
    /// </summary>
    [BackupRegister("0010668C-0801-4DA6-A4A4-826522B6D28F")]
    public class BackupProviderTutoriel : ContainerProvider
    {
        /// <summary>
        /// Guid de ce provider.
        /// </summary>
        public const string GuidOfThisProvider = "0010668C-0801-4DA6-A4A4-826522B6D28F";

        /// <summary>
        /// Id of the business info whose Value holds either one file path or a wildcard pattern
        /// naming the files to back up.
        /// </summary>
        public const string GuidBIAddFile = "00E80F18-EC5B-4FCF-A417-7348991A8D32";

        /// <summary>
        /// Create element of subcontainer
        /// </summary>
        protected override void CreateElementOfContainer(Container containerGenerated)
        {
            //Search for the business info corresponding to one or more files to be inserted in the backup file
            BusinessInfo biAddFile = null;
            // The loop does not stop at the first match, so if several business infos carry this
            // id, the last one is used.
            foreach (BusinessInfo item in containerGenerated.ContainerDescription.BusinessInfos)
            {
                if (item.Id.ToString().Equals(GuidBIAddFile, StringComparison.InvariantCultureIgnoreCase))
                {
                    biAddFile = item;
                }
            }

            // A value containing '*' is expanded as a pattern. Any other value is added as a
            // single file only if it exists, and a missing file adds nothing.
            if (biAddFile != null && !string.IsNullOrEmpty(biAddFile.Value))
            {
                //If there is a wild-card
                if (biAddFile.Value.Contains('*'))
                {
                    //Check if there is a directory defined
                    String directory = Path.GetDirectoryName(biAddFile.Value);
                    // A bare pattern such as "*.log" has no directory part, so the process's
                    // current directory is searched instead.
                    if (string.IsNullOrEmpty(directory))
                    {
                        directory = System.IO.Directory.GetCurrentDirectory();
                    }
                    //Check if there is a search pattern defined
                    String filename_pattern = System.IO.Path.GetFileName(biAddFile.Value);
                    //If there are a file name pattern
                    if (!string.IsNullOrEmpty(filename_pattern))
                    {

                        //Retrieve the files porposed to the backup
                        String[] filenames = System.IO.Directory.GetFiles(directory, filename_pattern);
                        //Now proceed to the backup creation
                        foreach (string agrument in filenames)
                        {
                            // One element is created per matched file, in the order
                            // Directory.GetFiles returns them.
                            Element element = Container.CreateElement(containerGenerated);
                            // Only the file name is stored, without its folder.
                            element.ElementDescription.UsedValue = System.IO.Path.GetFileName(agrument);
                            // Files are stored without compression.
                            element.ElementDescription.UsedCompression = false;
                            element.ElementDescription.AddBusinessInfo(biAddFile);
                            //this is how the list is settled, when we have more than one file
                            using (FileStream stream = new FileStream(agrument, FileMode.Open, FileAccess.Read))
                            {
                                // The data is copied inside the using block, so each file is
                                // closed before the next one is opened.
                                element.SetData(stream);
                            }
                        }
                    }

                }
                else if (System.IO.File.Exists(biAddFile.Value))
                {
                    //the biAddFile has the file to be added

                    Element element = Container.CreateElement(containerGenerated);
                    element.ElementDescription.UsedValue = System.IO.Path.GetFileName(biAddFile.Value);
                    element.ElementDescription.UsedCompression = false;
                    element.ElementDescription.AddBusinessInfo(biAddFile);
                    using (FileStream stream = new FileStream(biAddFile.Value, FileMode.Open, FileAccess.Read))
                    {
                        element.SetData(stream);
                    }

                }
            }
        }

        /// <summary>
        /// Restore du sous-container
        /// </summary>
        protected override void RestoreElementOfContainer(Container containerParent)
        {
            //On commence par vérifier comment le fichier à restaurer, est sauvegardé
            foreach (BusinessInfo item in containerParent.ContainerDescription.BusinessInfos)
            {
                if (item.Id.ToString().Equals(GuidBIAddFile, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        foreach (Element element in containerParent.Elements)
                        {
                            foreach (BusinessInfo bi in containerParent.ContainerDescription.BusinessInfos)
                            {
                                if (bi.Id.ToString().Equals(GuidBIAddFile, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!string.IsNullOrEmpty(element.ElementDescription.UsedValue))
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
