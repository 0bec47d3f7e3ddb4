/*
 * Reads and writes factory records in FactoryInfo with single Dapper statements through DbHelper.
 * Lookups come by id, number, name, a keyword page or a field-by-field page; deletes run as one
 * batch inside DbHelper.InTransaction.
 */
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class FactoryService : IFactoryService
    {
        /// <summary>
        /// COALESCE turns a null column into an empty string, so a row with a missing contact or
        /// address is still tested against the pattern rather than dropped, since LIKE on NULL
        /// never matches.
        /// </summary>
        private const string Filter = "COALESCE(FactoryNo, '') LIKE @FactoryNo AND COALESCE(FactoryName, '') LIKE @FactoryName"
            + " AND COALESCE(Contact, '') LIKE @Contact AND COALESCE(Phone, '') LIKE @Phone AND COALESCE(Address, '') LIKE @Address";

        public IEnumerable<FactoryInfo> GetAllFactoryInfos()
        {
            // There is no ORDER BY, so the row order is whatever the database returns.
            return DbHelper.Query<FactoryInfo>("SELECT * FROM FactoryInfo");
        }

        public IEnumerable<FactoryInfo> GetFactoryInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // The keyword is tried on the number or the name only.
            return DbHelper.Page<FactoryInfo>("*", "FactoryInfo", "FactoryNo LIKE @Key OR FactoryName LIKE @Key", "Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<FactoryInfo> QueryFactoryInfosByPage(int pageIndex, int pageSize, FactoryInfo factoryInfo, out int totalCount)
        {
            // Each field of factoryInfo becomes its own LIKE pattern, and all five must match.
            return DbHelper.Page<FactoryInfo>("*", "FactoryInfo", Filter, "Id", new
            {
                FactoryNo = DbHelper.Like(factoryInfo.FactoryNo),
                FactoryName = DbHelper.Like(factoryInfo.FactoryName),
                Contact = DbHelper.Like(factoryInfo.Contact),
                Phone = DbHelper.Like(factoryInfo.Phone),
                Address = DbHelper.Like(factoryInfo.Address)
            }, pageIndex, pageSize, out totalCount);
        }

        public FactoryInfo GetFactoryInfoById(int id)
        {
            return DbHelper.QueryFirst<FactoryInfo>("SELECT * FROM FactoryInfo WHERE Id = @Id", new { Id = id });
        }

        public FactoryInfo GetFactoryInfoByNo(string no)
        {
            // Exact match on FactoryNo.
            return DbHelper.QueryFirst<FactoryInfo>("SELECT * FROM FactoryInfo WHERE FactoryNo = @No", new { No = no });
        }

        public FactoryInfo GetFactoryInfoByName(string name)
        {
            return DbHelper.QueryFirst<FactoryInfo>("SELECT * FROM FactoryInfo WHERE FactoryName = @Name", new { Name = name });
        }

        public bool IsHaveFactory(string factoryNo)
        {
            // True when a factory with exactly this number is found.
            return GetFactoryInfoByNo(factoryNo) != null;
        }

        public int AddFactoryInfo(FactoryInfo factoryInfo)
        {
            return DbHelper.Insert("INSERT INTO FactoryInfo (FactoryNo, FactoryName, Contact, Phone, Address, Remark) VALUES (@FactoryNo, @FactoryName, @Contact, @Phone, @Address, @Remark)", factoryInfo);
        }

        public bool ModyfyFactoryInfo(FactoryInfo factoryInfo)
        {
            // False when no row has this Id.
            return DbHelper.Execute("UPDATE FactoryInfo SET FactoryNo = @FactoryNo, FactoryName = @FactoryName, Contact = @Contact, Phone = @Phone, Address = @Address, Remark = @Remark WHERE Id = @Id", factoryInfo) > 0;
        }

        public bool DeleteFactoryInfo(List<FactoryInfo> factoryInfos)
        {
            // True only when every id removed a row; a repeated or missing id makes the count fall
            // short.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM FactoryInfo WHERE Id = @Id", factoryInfos, transaction) == factoryInfos.Count);
        }
    }
}
