/*
 * Keeps contract records in ContractInfo. Reads join ProjectManagement and CustomerInfo to add
 * ProjectName and CustomerName, while writes touch ContractInfo alone. Only Concluding writes
 * Concludingdate; Add and Modify leave it out. A contract counts as open when its Concludingdate
 * is NULL or equals NotConcluded.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class ContractService : IContractService
    {
        private const string Select = "o.*, p.ProjectName, c.Name AS CustomerName";
        /// <summary>
        /// LEFT JOIN keeps contracts that have no matching project or customer; their ProjectName
        /// or CustomerName is then null.
        /// </summary>
        private const string From = "ContractInfo o LEFT JOIN ProjectManagement p ON p.Id = o.ProjectId LEFT JOIN CustomerInfo c ON c.Id = o.CustomerId";

        /// <summary>
        /// The Concludingdate of a contract that is open again.
        /// </summary>
        private static readonly DateTime NotConcluded = new DateTime(1900, 1, 1);

        public IEnumerable<ContractInfo> GetAllContractInfos()
        {
            return DbHelper.Query<ContractInfo>("SELECT " + Select + " FROM " + From);
        }

        public IEnumerable<ContractInfo> GetAllContractInfosOfNoConcluded()
        {
            // The anonymous member is named NotConcluded, so it binds @NotConcluded. A contract
            // that Concluding gave 1900-01-01 appears here again.
            return DbHelper.Query<ContractInfo>("SELECT " + Select + " FROM " + From + " WHERE o.Concludingdate IS NULL OR o.Concludingdate = @NotConcluded",
                new { NotConcluded });
        }

        public IEnumerable<ContractInfo> QueryContractInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // One key is tested against the contract's No and Name, the project name and the
            // customer name. A null key becomes '%%', which matches a row when any of the four is
            // not NULL.
            return DbHelper.Page<ContractInfo>(Select, From, "o.No LIKE @Key OR o.Name LIKE @Key OR p.ProjectName LIKE @Key OR c.Name LIKE @Key", "o.Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public ContractInfo GetContractInfoById(int id)
        {
            // Null when no contract has the id.
            return DbHelper.QueryFirst<ContractInfo>("SELECT " + Select + " FROM " + From + " WHERE o.Id = @Id", new { Id = id });
        }

        public ContractInfo GetContractInfoByNo(string no)
        {
            // Null when no contract has the number.
            return DbHelper.QueryFirst<ContractInfo>("SELECT " + Select + " FROM " + From + " WHERE o.No = @No", new { No = no });
        }

        public bool IsHaveContractInfo(string no)
        {
            // Counts rows with the number directly in ContractInfo, without the joins.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM ContractInfo WHERE No = @No", new { No = no }) > 0;
        }

        public bool AddContractInfo(ContractInfo contractInfo)
        {
            return DbHelper.Execute("INSERT INTO ContractInfo (No, Name, ProjectId, CustomerId, Amount, SigningDate, Remark) VALUES (@No, @Name, @ProjectId, @CustomerId, @Amount, @SigningDate, @Remark)", contractInfo) > 0;
        }

        public bool ModifyContractInfo(ContractInfo contractInfo)
        {
            // False when no row has the contract's Id.
            return DbHelper.Execute("UPDATE ContractInfo SET No = @No, Name = @Name, ProjectId = @ProjectId, CustomerId = @CustomerId, Amount = @Amount, SigningDate = @SigningDate, Remark = @Remark WHERE Id = @Id", contractInfo) > 0;
        }

        public bool DeleteContractInfo(List<ContractInfo> contractInfos)
        {
            // One DELETE per element; true only when the rows deleted equal the list's count, and
            // true for an empty list.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM ContractInfo WHERE Id = @Id", contractInfos, transaction) == contractInfos.Count);
        }

        public bool Concluding(ContractInfo contractInfo)
        {
            // Writes only Concludingdate, matched by Id; the record's other fields are ignored.
            return DbHelper.Execute("UPDATE ContractInfo SET Concludingdate = @Concludingdate WHERE Id = @Id", new { contractInfo.Concludingdate, contractInfo.Id }) > 0;
        }
    }
}
