/*
 * Keeps void applications in TovoidOrder, each tied to an order by the pair Type and No. An
 * application is added once, replaced on later requests through ModifyInvalid, and decided by
 * ChangeStaues, which on agreement flags the order row in InStorageInfo or OutStorageInfo inside
 * the same transaction. Reads join StaffInfo by staff number to get the applicant's and approver's
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class InvalidService : IInvalidService
    {
        private const string Select = "v.*, a.Name AS AplicationName, p.Name AS ApprovalPersonName";
        /// <summary>
        /// Staff are matched by No, not by Id, once for the applicant and once for the approver;
        /// the LEFT JOINs keep rows with no match.
        /// </summary>
        private const string From = "TovoidOrder v LEFT JOIN StaffInfo a ON a.No = v.AplicationNo LEFT JOIN StaffInfo p ON p.No = v.ApprovalPersonNo";

        public bool IsHaveInvalid(int type, string no)
        {
            // Type together with No identifies the order an application belongs to.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM TovoidOrder WHERE Type = @Type AND No = @No", new { Type = type, No = no }) > 0;
        }

        public bool AddInvalid(TovoidOrder order)
        {
            return DbHelper.Execute("INSERT INTO TovoidOrder (No, Type, Status, Reason, RebackeReson, AplicationNo, AplicationDate, ApprovalPersonNo, ApprovalDate) VALUES (@No, @Type, @Status, @Reason, @RebackeReson, @AplicationNo, @AplicationDate, @ApprovalPersonNo, @ApprovalDate)", order) > 0;
        }

        /// <summary>
        /// A new application for an order that has one already: it replaces the earlier one.
        /// </summary>
        public bool ModifyInvalid(TovoidOrder order)
        {
            // Keyed on Type and No rather than Id, so it overwrites each application row for that
            // order.
            return DbHelper.Execute("UPDATE TovoidOrder SET Status = @Status, Reason = @Reason, RebackeReson = @RebackeReson, AplicationNo = @AplicationNo, AplicationDate = @AplicationDate, ApprovalPersonNo = @ApprovalPersonNo, ApprovalDate = @ApprovalDate WHERE Type = @Type AND No = @No", order) > 0;
        }

        /// <summary>
        /// Writes the approval; an agreed application marks its order (in-storage for Type 0,
        /// else out-storage) as voided.
        /// </summary>
        public bool ChangeStaues(TovoidOrder order)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // When no row has this Id, the method returns false before any order is touched.
                if (conn.Execute("UPDATE TovoidOrder SET Status = @Status, RebackeReson = @RebackeReson, ApprovalPersonNo = @ApprovalPersonNo, ApprovalDate = @ApprovalDate WHERE Id = @Id", order, transaction) == 0)
                    return false;
                // Only an agreed status flags the order. Example: Type 0 with No N sets IsToTovoid
                // = 1 on the InStorageInfo rows whose No is N, while Type 1 or any other value
                // picks OutStorageInfo.
                if (order.Status == (int)VoidOrderStatus.Agreed)
                    conn.Execute("UPDATE " + (order.Type == 0 ? "InStorageInfo" : "OutStorageInfo") + " SET IsToTovoid = 1 WHERE No = @No", order, transaction);
                return true;
            });
        }

        public bool DelteInvalid(List<TovoidOrder> orders)
        {
            // True only when every id removed a row.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM TovoidOrder WHERE Id = @Id", orders, transaction) == orders.Count);
        }

        public InvalidOperationMode GetInvalidOperationMode(int id)
        {
            return DbHelper.QueryFirst<InvalidOperationMode>("SELECT " + Select + " FROM " + From + " WHERE v.Id = @Id", new { Id = id });
        }

        public InvalidOperationMode GetInvalidOperationMode(int type, string no)
        {
            // Looks up by order (Type and No) instead of by application Id.
            return DbHelper.QueryFirst<InvalidOperationMode>("SELECT " + Select + " FROM " + From + " WHERE v.Type = @Type AND v.No = @No", new { Type = type, No = no });
        }

        public List<InvalidOperationMode> QueryInvalids(int pageIndex, int pageSize, InvalidOperationMode model, out int totalCount)
        {
            // COALESCE lets an application with a null AplicationNo be tested as an empty string
            // instead of failing the LIKE; newest first.
            return DbHelper.Page<InvalidOperationMode>(Select, From, "v.No LIKE @No AND COALESCE(v.AplicationNo, '') LIKE @AplicationNo", "v.Id DESC",
                new { No = DbHelper.Like(model.No), AplicationNo = DbHelper.Like(model.AplicationNo) }, pageIndex, pageSize, out totalCount);
        }
    }
}
