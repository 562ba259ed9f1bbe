/*
 * Builds the program's paths under the user's profile folder: the home folder, an account's temp
 * folder, the automatic-modules folder of a project, and a popup settings name.
 */
using System;
using System.IO;

namespace ItpCommon.Constants
{
    public static class Folders
    {
        /// <summary>
        /// The program's folder inside the user's home folder.
        /// </summary>
        public static string GetHomeFolder(string workingFolder)
        {
            // If workingFolder is an absolute path, Path.Combine returns it unchanged instead of
            // placing it under the profile.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), workingFolder);
        }

        public static string GetAccount_Temp(string accountFolder)
        {
            // Example: the account folder "acc" gives "acc\Temp" on Windows.
            return Path.Combine(accountFolder, "Temp");
        }

        public static string GetProject_ModulesAutomatic(string projectName)
        {
            // Example: the project "Demo" gives the home folder followed by
            // Projects\Demo\Modules\Automatic, where the home folder is built from the
            // WorkingFolder setting.
            return Path.Combine(GetHomeFolder(ValraVel.Properties.Settings.Default.WorkingFolder), "Projects", projectName, "Modules", "Automatic");
        }

        public static class Popups
        {
            public const string Settings = "Settings";
        }
    }
}
