/*
 * Declares project operations over ProjectManagement: full and not-yet-concluded lists, keyword
 * and filter pages, lookups by id or number, an existence check, and add, modify, delete and
 * conclude calls.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IProjectService
    {
        IEnumerable<ProjectManagement> GetAllProjectInfos();
        IEnumerable<ProjectManagement> GetAllProjectsOfNoConcluded();
        /// <summary>
        /// Same parameter count in both overloads, so a null third argument is ambiguous between
        /// string and ProjectManagement.
        /// </summary>
        IEnumerable<ProjectManagement> QueryProjectInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        IEnumerable<ProjectManagement> QueryProjectInfosByPage(int pageIndex, int pageSize, ProjectManagement project, out int totalCount);
        ProjectManagement GetProjectInfoById(int id);
        ProjectManagement GetProjectInfoByNo(string no);
        bool IsHaveProject(string projectNo);
        bool AddProjectInfo(ProjectManagement project);
        /// <summary>
        /// Uses the spelling ModyfyProjectInfo, which callers and implementations must match.
        /// </summary>
        bool ModyfyProjectInfo(ProjectManagement project);
        bool DeleteProjectInfo(List<ProjectManagement> projects);
        /// <summary>
        /// Stores the project's Concludingdate: the conclusion date, or 1900-01-01 to reopen it.
        /// </summary>
        bool Concluding(ProjectManagement project);
    }
}
