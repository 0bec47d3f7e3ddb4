/*
 * Reads, adds and deletes the memorandum rows of a production through DbHelper, one SQL statement
 * per method.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class MemorandumService : IMemorandumService
    {
        /// <summary>
        /// A production's memorandums, newest first, with the publisher's name.
        /// </summary>
        public IEnumerable<Memorandum> GetMemorandumInfos(int productionId)
        {
            // Memorandums sharing a PublishTime are ordered by Id, newest first. The LEFT JOIN
            // keeps rows whose publisher is missing, with PublisherName null.
            return DbHelper.Query<Memorandum>("SELECT m.*, s.Name AS PublisherName FROM MemorandumInfo m LEFT JOIN StaffInfo s ON s.Id = m.PublisherId"
                + " WHERE m.ProductionId = @ProductionId ORDER BY m.PublishTime DESC, m.Id DESC", new { ProductionId = productionId });
        }

        /// <summary>
        /// Adds a memorandum, published now.
        /// </summary>
        public bool AddMemorandumInfo(Memorandum memorandum)
        {
            // The database sets PublishTime with GETDATE(), so any PublishTime on the object is
            // ignored.
            return DbHelper.Execute("INSERT INTO MemorandumInfo (ProductionId, PublisherId, Content, PublishTime) VALUES (@ProductionId, @PublisherId, @Content, GETDATE())", memorandum) > 0;
        }

        public bool DeleteMemorandumInfo(Memorandum memorandum)
        {
            // Only the Id is used. Returns false when no row has that id.
            return DbHelper.Execute("DELETE FROM MemorandumInfo WHERE Id = @Id", new { memorandum.Id }) > 0;
        }
    }
}
