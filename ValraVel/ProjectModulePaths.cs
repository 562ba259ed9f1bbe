/*
 * Joins the automatic modules folder for the project's name with the module's file name.
 */
using System.IO;

using ValraVel.Bo.Project;
using ValraVel.Project;

using ItpCommon.Constants;

public static class ProjectModulePaths
{
    public static string GetModulePath(ItProject project, ProjectModule module)
    {
        return Path.Combine(Folders.GetProject_ModulesAutomatic(project.GetName()), module.FileName);
    }
}
