/*
 * Reads and edits platform car rows in PlatformCarInfo, each read joined to the factory and the
 * platform car type so it carries their names. Two paged searches exist: one spreads a single
 * keyword over several text columns, the other matches each column against its own pattern.
 * GetByTypeId is internal and serves PlatformCarTypeService.
 */
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Platform cars, in table PlatformCarInfo; FactoryName and PlatTypeName come from the factory
    /// and the platform car type.
    /// </summary>
    public class PlatformCarInfoService : IPlatformCarInfoService
    {
        private const string Select = "p.*, f.FactoryName, t.TypeName AS PlatTypeName";
        /// <summary>
        /// Left joins, so a car with no matching factory or type is still returned, with null
        /// FactoryName or PlatTypeName.
        /// </summary>
        private const string From = "PlatformCarInfo p LEFT JOIN FactoryInfo f ON f.Id = p.FactoryId LEFT JOIN PlatformCarType t ON t.Id = p.TypeId";

        public IEnumerable<ResPlatformCarInfo> GetPlatformCarInfosByPage(int pageIndex, int pageSize, string keyWord, int typeId, out int totalCount)
        {
            // The keyword may match the number, name, abbreviation or model; a typeId of 0 means
            // every type. Results are ordered by Id.
            return DbHelper.Page<ResPlatformCarInfo>(Select, From, "(p.No LIKE @Key OR p.Name LIKE @Key OR p.Abbreviation LIKE @Key OR p.Model LIKE @Key) AND (@TypeId = 0 OR p.TypeId = @TypeId)", "p.Id",
                new { Key = DbHelper.Like(keyWord), TypeId = typeId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlatformCarInfo> GetPlatformCarInfosByPage(int pageIndex, int pageSize, ResPlatformCarInfo platformSearch, out int totalCount)
        {
            // Each text field must match its own pattern, and COALESCE turns a null column into an
            // empty string so it can still be compared; a TypeId or FactoryId of 0 drops that
            // filter.
            return DbHelper.Page<ResPlatformCarInfo>(Select, From,
                "COALESCE(p.No, '') LIKE @No AND COALESCE(p.Name, '') LIKE @Name AND COALESCE(p.Abbreviation, '') LIKE @Abbreviation AND COALESCE(p.Model, '') LIKE @Model"
                + " AND (@TypeId = 0 OR p.TypeId = @TypeId) AND (@FactoryId = 0 OR p.FactoryId = @FactoryId)", "p.Id",
                new
                {
                    No = DbHelper.Like(platformSearch.No), Name = DbHelper.Like(platformSearch.Name), Abbreviation = DbHelper.Like(platformSearch.Abbreviation),
                    Model = DbHelper.Like(platformSearch.Model), platformSearch.TypeId, platformSearch.FactoryId
                }, pageIndex, pageSize, out totalCount);
        }

        public ResPlatformCarInfo GetPlatformCarInfoById(int id)
        {
            return DbHelper.QueryFirst<ResPlatformCarInfo>("SELECT " + Select + " FROM " + From + " WHERE p.Id = @Id", new { Id = id });
        }

        internal static List<ResPlatformCarInfo> GetByTypeId(int typeId)
        {
            // Returns the same joined columns as the searches, ordered by Id.
            return DbHelper.Query<ResPlatformCarInfo>("SELECT " + Select + " FROM " + From + " WHERE p.TypeId = @TypeId ORDER BY p.Id", new { TypeId = typeId });
        }

        public bool IsHavePlatformCarInfo(string name)
        {
            // Checks for an exact Name among all cars.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM PlatformCarInfo WHERE Name = @Name", new { Name = name }) > 0;
        }

        public bool AddPlatformCarInfo(ResPlatformCarInfo platformInfo)
        {
            // Dapper binds each @ parameter to the property of platformInfo with the same name;
            // only whether a row was written is returned, not the new Id.
            return DbHelper.Execute("INSERT INTO PlatformCarInfo (No, TypeId, Name, Abbreviation, Model, FactoryId, PlatformCarContacts, PlatContactPhone, PlatContactMobilePhone, PlatModel, PlatPurchaseDate, RepairDay)"
                + " VALUES (@No, @TypeId, @Name, @Abbreviation, @Model, @FactoryId, @PlatformCarContacts, @PlatContactPhone, @PlatContactMobilePhone, @PlatModel, @PlatPurchaseDate, @RepairDay)", platformInfo) > 0;
        }

        public bool ModifyPlatformCarInfo(ResPlatformCarInfo platformInfo)
        {
            // Every listed column is overwritten, so a field left empty in platformInfo replaces
            // the stored value; an unknown Id gives false.
            return DbHelper.Execute("UPDATE PlatformCarInfo SET No = @No, TypeId = @TypeId, Name = @Name, Abbreviation = @Abbreviation, Model = @Model, FactoryId = @FactoryId, PlatformCarContacts = @PlatformCarContacts,"
                + " PlatContactPhone = @PlatContactPhone, PlatContactMobilePhone = @PlatContactMobilePhone, PlatModel = @PlatModel, PlatPurchaseDate = @PlatPurchaseDate, RepairDay = @RepairDay WHERE Id = @Id", platformInfo) > 0;
        }

        public bool DeletePlatformCarInfo(List<ResPlatformCarInfo> platformInfos)
        {
            // Dapper runs the DELETE once per car; the result is true only when the deleted count
            // equals the list length, so an unknown or repeated id makes it false.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM PlatformCarInfo WHERE Id = @Id", platformInfos, transaction) == platformInfos.Count);
        }
    }
}
