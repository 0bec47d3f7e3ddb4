/*
 * Stores delivery records in DeliverInfo and their files in DeliverFileInfo, where a Type column
 * keeps a record's own files (0) apart from files added to it later (1). Record writes go through
 * RecordFiles or single DbHelper calls, and file batches go through Dapper inside
 * DbHelper.InTransaction. Reads fetch the records first, then attach each one's files with one
 * more query per record. Editing a record replaces only its Type 0 files, so later files outlive
 * an edit, while deleting a record removes both kinds.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class DeliverService : IDeliverService
    {
        /// <summary>
        /// Type values: 0 marks files stamped by FilesOf from a record's own list, and 1 marks
        /// files added through AddResaveDeliverFiles and read back by GetRecveDeliverFileInfoBy.
        /// </summary>
        private const int DeliverFile = 0;
        private const int ReceivedFile = 1;
        /// <summary>
        /// Shared by the record writes and AddResaveDeliverFiles; each file's UpTime comes from the
        /// database clock, not from the object.
        /// </summary>
        private const string InsertFile = "INSERT INTO DeliverFileInfo (DeliverId, Type, FileName, FTPPath, FileSize, UpTime) VALUES (@DeliverId, @Type, @FileName, @FTPPath, @FileSize, GETDATE())";

        public bool AddDeliverInfo(ResDeliverInfo info)
        {
            // A new record starts with IsSure 0; the callback stamps the record's files with the
            // id it is handed, and with Type 0, before they are inserted.
            return RecordFiles.Add("INSERT INTO DeliverInfo (No, ProductionId, SystemId, CertificateId, CustomerId, StaffId, DeliverDate, Address, Remark, IsSure) VALUES (@No, @ProductionId, @SystemId, @CertificateId, @CustomerId, @StaffId, @DeliverDate, @Address, @Remark, 0)",
                info, InsertFile, id => FilesOf(info, id));
        }

        public bool ModifyDeliverInfo(ResDeliverInfo info)
        {
            // The delete is limited to Type 0, so files added through AddResaveDeliverFiles
            // survive an edit, while the record's own files are replaced by its current list.
            return RecordFiles.Modify("UPDATE DeliverInfo SET No = @No, ProductionId = @ProductionId, SystemId = @SystemId, CertificateId = @CertificateId, CustomerId = @CustomerId, StaffId = @StaffId, DeliverDate = @DeliverDate, Address = @Address, Remark = @Remark WHERE Id = @Id",
                info, "DELETE FROM DeliverFileInfo WHERE DeliverId = @Id AND Type = 0", InsertFile, FilesOf(info, info.Id));
        }

        public bool DeleteDeliverInfos(List<ResDeliverInfo> infos)
        {
            // Files of both types are deleted before the record rows, so no file row is left
            // pointing at a removed record.
            return RecordFiles.Delete("DELETE FROM DeliverFileInfo WHERE DeliverId = @Id", "DELETE FROM DeliverInfo WHERE Id = @Id", infos);
        }

        public bool SureDeliverInfo(int id)
        {
            // False when no row has this id; SureDate takes the database clock.
            return DbHelper.Execute("UPDATE DeliverInfo SET IsSure = 1, SureDate = GETDATE() WHERE Id = @Id", new { Id = id }) > 0;
        }

        public bool AddResaveDeliverFiles(List<DeliverFileInfo> infos)
        {
            // Every file is forced to Type 1 whatever it carried; the caller must already have set
            // DeliverId.
            infos.ForEach(f => f.Type = ReceivedFile);
            // An empty list returns false without opening a transaction; otherwise the result is
            // true only when each insert affected one row.
            return infos.Count > 0 && DbHelper.InTransaction((conn, transaction) => conn.Execute(InsertFile, infos, transaction) == infos.Count);
        }

        public IEnumerable<DeliverFileInfo> GetRecveDeliverFileInfoBy(int productionId)
        {
            // Reaches the files through their delivery records, so a file is listed when its
            // record has this ProductionId.
            return DbHelper.Query<DeliverFileInfo>("SELECT f.* FROM DeliverFileInfo f JOIN DeliverInfo d ON d.Id = f.DeliverId WHERE d.ProductionId = @ProductionId AND f.Type = @Type ORDER BY f.Id",
                new { ProductionId = productionId, Type = ReceivedFile });
        }

        public ResDeliverInfo GetDeliverInfoById(int id)
        {
            return WithFiles(DbHelper.Query<ResDeliverInfo>("SELECT * FROM DeliverInfo WHERE Id = @Id", new { Id = id })).FirstOrDefault();
        }

        public IEnumerable<ResDeliverInfo> GetDeliverInfosByPage(int pageIndex, int pageSize, int systemId, out int total)
        {
            // A systemId of 0 turns the system filter off and pages over every record.
            return WithFiles(DbHelper.Page<ResDeliverInfo>("*", "DeliverInfo", "@SystemId = 0 OR SystemId = @SystemId", "Id",
                new { SystemId = systemId }, pageIndex, pageSize, out total));
        }

        /// <summary>
        /// The files sent with the record, as files of the delivery id.
        /// </summary>
        private static List<DeliverFileInfo> FilesOf(ResDeliverInfo info, int id)
        {
            // Changes the caller's list in place; DeliverFileInfoes must not be null.
            info.DeliverFileInfoes.ForEach(f => { f.DeliverId = id; f.Type = DeliverFile; });
            return info.DeliverFileInfoes;
        }

        private static List<ResDeliverInfo> WithFiles(List<ResDeliverInfo> infos)
        {
            // Dapper reads @Id from the record's Id property; this costs one query per record on
            // the page.
            foreach (var info in infos)
                info.DeliverFileInfoes = DbHelper.Query<DeliverFileInfo>("SELECT * FROM DeliverFileInfo WHERE DeliverId = @Id ORDER BY Id", info);
            return infos;
        }
    }
}
