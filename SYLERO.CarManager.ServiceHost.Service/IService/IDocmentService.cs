/*
 * Declares document operations: documents can be added, modified and deleted and read in pages by
 * keyword or by a DocmentInfo filter, and their history is read in pages. Document types have
 * their own add, modify, delete and list calls.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IDocmentService
    {
        bool AddDocmentInfo(DocmentInfo info);
        /// <summary>
        /// Keeps the earlier version as a history row before it writes the new one.
        /// </summary>
        bool ModifyDocmentInfo(DocmentInfo info);
        bool DeleteDocmentInfos(List<DocmentInfo> infos);
        /// <summary>
        /// Both overloads have the same parameter count, so a literal null as the third argument is
        /// ambiguous between string and DocmentInfo and will not compile without a cast.
        /// </summary>
        IEnumerable<ResDocmentInfo> GetDocmentInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        IEnumerable<ResDocmentInfo> GetDocmentInfosByPage(int pageIndex, int pageSize, DocmentInfo docmentInfo, out int totalCount);
        IEnumerable<DocmentInfo> GetAllDocmentInfos();
        ResDocmentInfo GetDocmentInfosById(int id);
        /// <summary>
        /// The new type's id, or -1.
        /// </summary>
        int AddDocmentType(DocmentType info);
        bool ModifyDocmentType(DocmentType info);
        bool DeleteDocmentTypes(List<DocmentType> infos);
        IEnumerable<DocmentType> GetAllDocmentTypes();
        /// <summary>
        /// Pages the history rows of one document, selected by its id, and gives the count through
        /// totalCount.
        /// </summary>
        IEnumerable<ResDocmentInfo> GetHistoryDocmentsByDocId(int pageIndex, int pageSize, int id, out int totalCount);
    }
}
