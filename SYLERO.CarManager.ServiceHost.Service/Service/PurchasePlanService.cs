/*
 * Manages purchase plans and the device lines under them. A plan is inserted together with its
 * device lines in one transaction, with the new plan Id stamped onto each line. Deletion first
 * checks that every listed plan exists and may be deleted, then removes lines before plans. Status
 * changes fill in submission or approval fields depending on the new status. The paged searches
 * append ByLogin so that a positive login id limits results to that applicant's plans. Device
 * searches join the parent plan to expose its status as PurchasePlanStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Purchase plans and their device lines. Lists filtered by a login id show the plans that
    /// staff applied for (-1 or 0: all plans).
    /// </summary>
    public class PurchasePlanService : IPurchasePlanService
    {
        /// <summary>
        /// This is the plan INSERT column list, so Status and CreatDate come from the entity at
        /// creation.
        /// </summary>
        private const string PlanCols = "No, Name, Department, ApplicationId, ApplicationName, CreatDate, Status, PurchaseType";
        /// <summary>
        /// Lists every device column written on insert, and ModifyPurchasePlanDeviceInfo derives
        /// its update list from it.
        /// </summary>
        private const string DeviceCols = "PurchasePlanId, DeviceTypeId, DeviceType, DeviceNo, DeviceName, Brand, FactoryId, FactoryName, Model, TechnicalConditions, Unit, Price, Num, TotalPrice, ArrivalAddress, DateOfArrival, ProjectId, ProjecetName, ProjectNo, ApplictionId, ApplictionName, ReMark, PotentialSuppliersId, PotentialSuppliers, PotentialSuppliersContact, PotentialSuppliersPhone, Status, ContractNo, OrderNo, RealArrivalDate";
        private const string DeviceSelect = "d.*, p.Status AS PurchasePlanStatus";
        private const string DeviceFrom = "PurchasePlanDeviceInfo d JOIN PurchasePlanInfo p ON p.Id = d.PurchasePlanId";
        /// <summary>
        /// Appended to each paged WHERE. A login id of 0 or below disables it; otherwise only plans
        /// with that ApplicationId are returned, and device lines are filtered through their joined
        /// plan.
        /// </summary>
        private const string ByLogin = " AND (@LoginId <= 0 OR p.ApplicationId = @LoginId)";

        public PurchasePlanInfo AddPurchasePlanInfo(PurchasePlanInfo info)
        {
            // The creation time is taken from the service host's local clock before the insert.
            info.CreatDate = DateTime.Now;
            info.Id = DbHelper.InTransaction((conn, tx) =>
            {
                int id = DbHelper.Insert(conn, tx, "PurchasePlanInfo", PlanCols, DbHelper.Params(info));
                // The callback sets a device line's PurchasePlanId to the id just inserted, so
                // callers need not fill it in.
                PlanDb.InsertAll(conn, tx, "PurchasePlanDeviceInfo", DeviceCols, info.PurchasePlanDeviceInfos, d => d.PurchasePlanId = id);
                return id;
            });
            // The same object is returned, now with Id and CreatDate filled in.
            return info;
        }

        public bool ModifyPurchasePlanInfo(PurchasePlanInfo info)
        {
            // Only header fields change; Status, CreatDate, approval fields and device lines stay
            // as stored.
            return DbHelper.Execute("UPDATE PurchasePlanInfo SET No = @No, Name = @Name, Department = @Department, ApplicationId = @ApplicationId, ApplicationName = @ApplicationName, PurchaseType = @PurchaseType WHERE Id = @Id", DbHelper.Params(info)) > 0;
        }

        public bool DeletePurchasePlanInfos(List<PurchasePlanInfo> infos, bool isAdmin)
        {
            var param = new { Ids = infos.Select(i => i.Id).ToList(), IsAdmin = isAdmin, Add = (int)StatueType.Add, Rebacke = (int)StatueType.Rebacke };
            // Every listed plan must exist and, unless isAdmin is set, still be in Add or Rebacke
            // state; otherwise nothing is deleted. For example, three plans where one is in
            // another state count 2, not 3, so false is returned. A repeated Id also makes the
            // count differ.
            if (DbHelper.Scalar<int>("SELECT COUNT(*) FROM PurchasePlanInfo WHERE Id IN @Ids AND (@IsAdmin = 1 OR Status IN (@Add, @Rebacke))", param) != infos.Count)
                return false;
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Device lines are deleted first, so none remains for a deleted plan.
                conn.Execute("DELETE FROM PurchasePlanDeviceInfo WHERE PurchasePlanId IN @Ids", param, tx);
                return conn.Execute("DELETE FROM PurchasePlanInfo WHERE Id IN @Ids", param, tx) == infos.Count;
            });
        }

        public bool ChangePurchasePlanInfoStatus(PurchasePlanInfo info)
        {
            // Submit stamps ApplicationDate with the database server's time. Agree and Rebacke
            // record the approver, approval time and RebackeResion. Any other status changes only
            // Status.
            string fields = info.Status == StatueType.Submit ? ", ApplicationDate = GETDATE()"
                : info.Status == StatueType.Agree || info.Status == StatueType.Rebacke ? ", ApproveId = @ApproveId, ApproveName = @ApproveName, ApproveDate = GETDATE(), RebackeResion = @RebackeResion" : "";
            return DbHelper.Execute("UPDATE PurchasePlanInfo SET Status = @Status" + fields + " WHERE Id = @Id", DbHelper.Params(info)) > 0;
        }

        public bool ChangePurchasePlanDeviceStatus(PurchasePlanDeviceInfo info)
        {
            // The enum is sent as an int so that it compares with the stored column.
            return DbHelper.Execute("UPDATE PurchasePlanDeviceInfo SET Status = @Status WHERE Id = @Id", new { Status = (int)info.Status, info.Id }) > 0;
        }

        public bool ModifyPurchasePlanDeviceInfo(PurchasePlanDeviceInfo info)
        {
            // PurchasePlanId and Status are cut from the column list, so editing a line never
            // moves it to another plan or changes its status. For example,
            // "PotentialSuppliersPhone, Status, ContractNo" becomes "PotentialSuppliersPhone,
            // ContractNo".
            return DbHelper.Execute("UPDATE PurchasePlanDeviceInfo SET " + DbHelper.SetSql(DeviceCols.Replace("PurchasePlanId, ", "").Replace(" Status,", "")) + " WHERE Id = @Id", DbHelper.Params(info)) > 0;
        }

        public PurchasePlanInfo GetPurchasePlanInfosbyPlanId(int id)
        {
            var info = DbHelper.QueryFirst<PurchasePlanInfo>("SELECT * FROM PurchasePlanInfo WHERE Id = @Id", new { Id = id });
            // Device lines are loaded only when a plan came back, and they are ordered by line Id.
            if (info != null)
                info.PurchasePlanDeviceInfos = DbHelper.Query<PurchasePlanDeviceInfo>("SELECT " + DeviceSelect + " FROM " + DeviceFrom + " WHERE d.PurchasePlanId = @Id ORDER BY d.Id", new { Id = id });
            return info;
        }

        public IEnumerable<PurchasePlanInfo> GetPurchasePlanInfosByPage(int pageIndex, int pageSize, string keyWord, int loginId, out int totalCount)
        {
            // Newest plans come first. The keyword is tried against number, name and department
            // and is kept in parentheses so that ByLogin applies to the whole OR group.
            return DbHelper.Page<PurchasePlanInfo>("p.*", "PurchasePlanInfo p", "(p.No LIKE @Key OR p.Name LIKE @Key OR p.Department LIKE @Key)" + ByLogin, "p.Id DESC",
                new { Key = DbHelper.Like(keyWord), LoginId = loginId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PurchasePlanInfo> GetPurchasePlanInfosByPage(int pageIndex, int pageSize, PurchasePlanInfo info, int loginId, out int totalCount)
        {
            // Text fields are matched by pattern, while an ApplicationId of 0 or below and a
            // Status of -1 each mean any.
            return DbHelper.Page<PurchasePlanInfo>("p.*", "PurchasePlanInfo p",
                "p.No LIKE @No AND COALESCE(p.Name, '') LIKE @Name AND COALESCE(p.Department, '') LIKE @Department AND COALESCE(p.PurchaseType, '') LIKE @PurchaseType AND (@ApplicationId <= 0 OR p.ApplicationId = @ApplicationId) AND (@Status = -1 OR p.Status = @Status)" + ByLogin, "p.Id DESC",
                new { No = DbHelper.Like(info.No), Name = DbHelper.Like(info.Name), Department = DbHelper.Like(info.Department), PurchaseType = DbHelper.Like(info.PurchaseType), info.ApplicationId, Status = (int)info.Status, LoginId = loginId },
                pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PurchasePlanDeviceInfo> GetPurchasePlanDeviceInfos(int pageIndex, int pageSize, string keyWord, int loginId, out int totalCount)
        {
            // The keyword is tried against device number, device name, project name, contract
            // number and the parent plan's number.
            return DbHelper.Page<PurchasePlanDeviceInfo>(DeviceSelect, DeviceFrom, "(d.DeviceNo LIKE @Key OR d.DeviceName LIKE @Key OR d.ProjecetName LIKE @Key OR d.ContractNo LIKE @Key OR p.No LIKE @Key)" + ByLogin, "d.Id DESC",
                new { Key = DbHelper.Like(keyWord), LoginId = loginId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PurchasePlanDeviceInfo> GetPurchasePlanDeviceInfos(int pageIndex, int pageSize, PurchasePlanDeviceInfo info, int loginId, out int totalCount)
        {
            // Each id filter is off at 0 or below, and Status and PurchasePlanStatus are off at
            // -1. PurchasePlanStatus filters on the parent plan's status from the join.
            return DbHelper.Page<PurchasePlanDeviceInfo>(DeviceSelect, DeviceFrom,
                "COALESCE(d.DeviceNo, '') LIKE @DeviceNo AND COALESCE(d.DeviceName, '') LIKE @DeviceName AND COALESCE(d.ContractNo, '') LIKE @ContractNo AND (@PurchasePlanId <= 0 OR d.PurchasePlanId = @PurchasePlanId) AND (@DeviceTypeId <= 0 OR d.DeviceTypeId = @DeviceTypeId) AND (@FactoryId <= 0 OR d.FactoryId = @FactoryId) AND (@ProjectId <= 0 OR d.ProjectId = @ProjectId) AND (@Status = -1 OR d.Status = @Status) AND (@PurchasePlanStatus = -1 OR p.Status = @PurchasePlanStatus)" + ByLogin, "d.Id DESC",
                new { DeviceNo = DbHelper.Like(info.DeviceNo), DeviceName = DbHelper.Like(info.DeviceName), ContractNo = DbHelper.Like(info.ContractNo), info.PurchasePlanId, info.DeviceTypeId, info.FactoryId, info.ProjectId, Status = (int)info.Status, PurchasePlanStatus = (int)info.PurchasePlanStatus, LoginId = loginId },
                pageIndex, pageSize, out totalCount);
        }
    }
}
