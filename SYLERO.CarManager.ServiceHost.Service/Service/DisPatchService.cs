/*
 * Manages dispatch records in DispatchInfo, with their images and threaded opinions. Repair
 * records are written with Type Repair, while the plan query reads install, maintenance and yearly
 * records; shielded records stay in the table, but all three paging queries hide them. Writes that
 * touch images run in DbHelper.InTransaction: the record goes first so its Id is known, then
 * SaveImages stamps and inserts the images. Paged reads attach each record's images through
 * WithImages, one query per record.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class DisPatchService : IDisPatchService
    {
        /// <summary>
        /// StaffInfo is joined twice: s for the submitter (StaffId) and v for the solver
        /// (SolverId).
        /// </summary>
        private const string Select = "d.*, s.Name AS staffName, v.Name AS SolvingName, p.ProjectName";
        private const string From = "DispatchInfo d LEFT JOIN StaffInfo s ON s.Id = d.StaffId LEFT JOIN StaffInfo v ON v.Id = d.SolverId LEFT JOIN ProjectManagement p ON p.Id = d.ProjectId";
        /// <summary>
        /// COALESCE treats a null IsShield as not shielded, so such a row stays visible.
        /// </summary>
        private const string Visible = "COALESCE(d.IsShield, 0) = 0";
        /// <summary>
        /// Each id filter is off when its parameter is 0; the title is always matched with LIKE.
        /// </summary>
        private const string Filter = Visible + " AND d.Title LIKE @Key AND (@StaffId = 0 OR d.StaffId = @StaffId) AND (@SolverId = 0 OR d.SolverId = @SolverId) AND (@ProjectId = 0 OR d.ProjectId = @ProjectId) AND (@PlatformconfigId = 0 OR d.PlatformconfigId = @PlatformconfigId) AND (@ProductionSystemId = 0 OR d.ProductionSystemId = @ProductionSystemId)";
        /// <summary>
        /// SET list for ModifyDispatchOfRepair; an edit does not change the submitter, solver,
        /// production or type.
        /// </summary>
        private const string Fields = "Title = @Title, ProjectId = @ProjectId, PlatformconfigId = @PlatformconfigId, ProductionSystemId = @ProductionSystemId, Difficult = @Difficult, Grade = @Grade, Status = @Status, RepairProblemStatus = @RepairProblemStatus";
        private const string InsertImage = "INSERT INTO DispatchImage (DispatchInfoId, FileName, FilePath, UpPersonId, UpTime) VALUES (@DispatchInfoId, @FileName, @FilePath, @UpPersonId, GETDATE())";
        private const string OpinionSelect = "SELECT o.*, i.Name AS InitiatorName, r.Name AS ReplyName FROM DispatchOpinionInfo o LEFT JOIN StaffInfo i ON i.Id = o.InitiatorId LEFT JOIN StaffInfo r ON r.Id = o.ReplyId";

        public int AddDispatchOfRepair(ResDispatchInfo info)
        {
            // Set before the insert, so the stored row is a repair whatever the caller sent.
            info.Type = DispatchType.Repair;
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // INSERT and SCOPE_IDENTITY() run as one batch; the new Id goes into info before
                // SaveImages, which stamps every image with it. SubmintDate takes the database
                // clock and IsShield starts at 0.
                info.Id = conn.ExecuteScalar<int>("INSERT INTO DispatchInfo (Title, productionTaskId, ProductionId, ProjectId, PlatformconfigId, ProductionSystemId, StaffId, Difficult, Grade, Status, RepairProblemStatus, SolverId, SubmintDate, Type, IsShield) VALUES (@Title, @productionTaskId, @ProductionId, @ProjectId, @PlatformconfigId, @ProductionSystemId, @StaffId, @Difficult, @Grade, @Status, @RepairProblemStatus, @SolverId, GETDATE(), @Type, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)", info, transaction);
                SaveImages(conn, transaction, info);
                return info.Id;
            });
        }

        public bool ModifyDispatchOfRepair(ResDispatchInfo info)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // When no row has this Id, the method returns false before the images are touched.
                if (conn.Execute("UPDATE DispatchInfo SET " + Fields + " WHERE Id = @Id", info, transaction) == 0)
                    return false;
                // The images are replaced as a whole set by the list that info carries.
                conn.Execute("DELETE FROM DispatchImage WHERE DispatchInfoId = @Id", info, transaction);
                SaveImages(conn, transaction, info);
                return true;
            });
        }

        public bool DeleteDispatchOfRepair(ResDispatchInfo info)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Images and opinions are removed first so none is left pointing at the record;
                // the result reflects only whether the record row itself was removed.
                conn.Execute("DELETE FROM DispatchImage WHERE DispatchInfoId = @Id; DELETE FROM DispatchOpinionInfo WHERE DispatchInfoId = @Id", info, transaction);
                return conn.Execute("DELETE FROM DispatchInfo WHERE Id = @Id", info, transaction) > 0;
            });
        }

        public bool ChangeDispatchOfRepairStatus(ResDispatchInfo info)
        {
            // SolveDate is stamped on every status change, not only when the problem is solved.
            return DbHelper.Execute("UPDATE DispatchInfo SET Status = @Status, RepairProblemStatus = @RepairProblemStatus, SolverId = @SolverId, SolveOpinion = @SolveOpinion, SolveDate = GETDATE() WHERE Id = @Id", info) > 0;
        }

        public bool ShieldDispatchInfo(ResDispatchInfo info)
        {
            // Hides the record from the paging queries through Visible; the row and its images
            // remain.
            return DbHelper.Execute("UPDATE DispatchInfo SET IsShield = 1 WHERE Id = @Id", info) > 0;
        }

        public IEnumerable<ResDispatchInfo> GetDispatchsOfRepairBypage(int pageIndex, int pageSize, string keyWord, int staffId, out int total)
        {
            // A staffId matches either the submitter or the solver, and 0 means any; the keyword
            // is tried on the title and the project name. Newest first.
            return WithImages(DbHelper.Page<ResDispatchInfo>(Select, From, Visible + " AND d.Type = @Type AND (d.Title LIKE @Key OR p.ProjectName LIKE @Key) AND (@StaffId = 0 OR d.StaffId = @StaffId OR d.SolverId = @StaffId)", "d.Id DESC",
                new { Type = DispatchType.Repair, Key = DbHelper.Like(keyWord), StaffId = staffId }, pageIndex, pageSize, out total));
        }

        public IEnumerable<ResDispatchInfo> GetDispatchsOfRepairBypage(int pageIndex, int pageSize, ResDispatchInfo info, out int total)
        {
            // Repair records only, filtered field by field through FilterParam.
            return WithImages(DbHelper.Page<ResDispatchInfo>(Select, From, Filter + " AND d.Type = @Repair", "d.Id DESC",
                FilterParam(info), pageIndex, pageSize, out total));
        }

        /// <summary>
        /// The problems raised by install, maintenance and yearly inspection work.
        /// </summary>
        public IEnumerable<ResDispatchInfo> GetDispatchsOfPlanBypage(int pageIndex, int pageSize, ResDispatchInfo info, out int total)
        {
            // Uses the same filter as the repair query, with the three plan types in place of
            // Repair.
            return WithImages(DbHelper.Page<ResDispatchInfo>(Select, From, Filter + " AND d.Type IN (@Install, @Maintenance, @Yearly)", "d.Id DESC",
                FilterParam(info), pageIndex, pageSize, out total));
        }

        public int AddDispatchOpinionInfo(DispatchOpinionInfo info)
        {
            return DbHelper.Insert("INSERT INTO DispatchOpinionInfo (DispatchInfoId, InitiatorId, ReplyId, ParentId, OpinionContent, SubmitTime) VALUES (@DispatchInfoId, @InitiatorId, @ReplyId, @ParentId, @OpinionContent, GETDATE())", info);
        }

        /// <summary>
        /// Deletes an opinion with the replies to it.
        /// </summary>
        public bool DeleteDispatchOpinionInfo(DispatchOpinionInfo info)
        {
            // Matches the opinion and the rows whose ParentId is its Id; replies to those replies
            // are not matched. False when nothing was deleted.
            return DbHelper.Execute("DELETE FROM DispatchOpinionInfo WHERE Id = @Id OR ParentId = @Id", info) > 0;
        }

        public IEnumerable<DispatchOpinionInfo> GetDispatchOpinionInfos(int dispatchInfoId)
        {
            // Id breaks ties between opinions with the same SubmitTime, keeping the thread order
            // stable.
            return DbHelper.Query<DispatchOpinionInfo>(OpinionSelect + " WHERE o.DispatchInfoId = @Id ORDER BY o.SubmitTime, o.Id", new { Id = dispatchInfoId });
        }

        private static object FilterParam(ResDispatchInfo info)
        {
            // One parameter object serves both filter queries, and each SQL text names only the
            // type values it needs; zero ids in info switch their filters off, as Filter expects.
            return new
            {
                Key = DbHelper.Like(info.Title), info.StaffId, info.SolverId, info.ProjectId, info.PlatformconfigId, info.ProductionSystemId,
                Repair = DispatchType.Repair, Install = DispatchType.Install, Maintenance = DispatchType.Maintenance, Yearly = DispatchType.Yearly
            };
        }

        internal static void SaveImages(System.Data.IDbConnection conn, System.Data.IDbTransaction transaction, ResDispatchInfo info)
        {
            // Each image takes info.Id, so the caller must set Id first; DispatchImageInfos must
            // not be null.
            info.DispatchImageInfos.ForEach(i => i.DispatchInfoId = info.Id);
            // Dapper runs the insert once per image; UpTime is set by the database clock.
            conn.Execute(InsertImage, info.DispatchImageInfos, transaction);
        }

        internal static List<ResDispatchInfo> WithImages(List<ResDispatchInfo> infos)
        {
            foreach (var info in infos)
            {
                // The uploader name comes from StaffInfo and is null when no staff row matches;
                // this runs one query per record.
                info.DispatchImageInfos = DbHelper.Query<DispatchImageInfo>("SELECT i.*, s.Name AS UpPersonName FROM DispatchImage i LEFT JOIN StaffInfo s ON s.Id = i.UpPersonId WHERE i.DispatchInfoId = @Id ORDER BY i.Id", new { info.Id });
            }
            return infos;
        }
    }
}
