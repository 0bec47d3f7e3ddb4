/*
 * Reads nonconformance records from UnqualifiedInfo and records their quality decision. The two
 * page queries filter differently. One matches a single key against six text columns. The other
 * takes a model object whose text fields become LIKE patterns and whose id fields act as exact
 * filters.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class UnqualifiedInfoService : IUnqualifiedInfoService
    {
        /// <summary>
        /// COALESCE makes a null column compare as an empty string, so such rows still meet a
        /// pattern that matches empty text. Each id test is skipped when its parameter is 0.
        /// </summary>
        private const string ModelFilter = "COALESCE(DeviceName, '') LIKE @DeviceName AND COALESCE(DeviceModel, '') LIKE @DeviceModel AND COALESCE(DeviceNo, '') LIKE @DeviceNo"
            + " AND COALESCE(FactoryName, '') LIKE @FactoryName AND COALESCE(PlatformNo, '') LIKE @PlatformNo AND COALESCE(PlatformName, '') LIKE @PlatformName"
            + " AND (@DeviceId = 0 OR DeviceId = @DeviceId) AND (@FactoryId = 0 OR FactoryId = @FactoryId) AND (@QualityInspectorId = 0 OR QualityInspectorId = @QualityInspectorId)"
            + " AND (@PurechaseId = 0 OR PurechaseId = @PurechaseId) AND (@InStorerageId = 0 OR InStorerageId = @InStorerageId) AND (@MaterialId = 0 OR MaterialId = @MaterialId)"
            + " AND (@PlatformId = 0 OR PlatformId = @PlatformId) AND (@Status = 0 OR Status = @Status)";

        public bool ChangeUnqualifiedInfoStatus(UnqualifiedInfo info)
        {
            // QualityDateTime comes from the database clock, not from the passed object. The
            // result is false when no row has this Id.
            return DbHelper.Execute("UPDATE UnqualifiedInfo SET Status = @Status, QualityInspectorId = @QualityInspectorId, QualityInspectorName = @QualityInspectorName,"
                + " QulityContent = @QulityContent, DelContent = @DelContent, QualityDateTime = GETDATE() WHERE Id = @Id", info) > 0;
        }

        public UnqualifiedInfo GetUnqualifiedInfoById(int id)
        {
            return DbHelper.QueryFirst<UnqualifiedInfo>("SELECT * FROM UnqualifiedInfo WHERE Id = @Id", new { Id = id });
        }

        public IEnumerable<UnqualifiedInfo> GetUnqualifiedInfoByPages(int pageIndex, int pageSize, string key, out int totalCount)
        {
            // When DbHelper.Like gives '%%', the first test admits every row before any LIKE is
            // needed.
            return DbHelper.Page<UnqualifiedInfo>("*", "UnqualifiedInfo",
                "@Key = '%%' OR DeviceName LIKE @Key OR DeviceModel LIKE @Key OR DeviceNo LIKE @Key OR FactoryName LIKE @Key OR PlatformNo LIKE @Key OR PlatformName LIKE @Key",
                "Id", new { Key = DbHelper.Like(key) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<UnqualifiedInfo> GetUnqualifiedInfoByPages(int pageIndex, int pageSize, UnqualifiedInfo model, out int totalCount)
        {
            // The property names of this anonymous object must match the parameter names in
            // ModelFilter, because Dapper binds by name.
            return DbHelper.Page<UnqualifiedInfo>("*", "UnqualifiedInfo", ModelFilter, "Id", new
            {
                DeviceName = DbHelper.Like(model.DeviceName),
                DeviceModel = DbHelper.Like(model.DeviceModel),
                DeviceNo = DbHelper.Like(model.DeviceNo),
                FactoryName = DbHelper.Like(model.FactoryName),
                PlatformNo = DbHelper.Like(model.PlatformNo),
                PlatformName = DbHelper.Like(model.PlatformName),
                model.DeviceId,
                model.FactoryId,
                model.QualityInspectorId,
                model.PurechaseId,
                model.InStorerageId,
                model.MaterialId,
                model.PlatformId,
                model.Status
            }, pageIndex, pageSize, out totalCount);
        }
    }
}
