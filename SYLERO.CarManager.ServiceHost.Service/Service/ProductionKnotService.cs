/*
 * Records and decides applications to close a production. AddProductionKnotInfo stamps a new
 * application as applied and inserts it. ChageKnotStatus then decides it once, inside a single
 * DbHelper.InTransaction call; an approval also marks the linked Production row.
 * GetProductionKnotsByProductionId lists a production's applications with staff and production
 * names attached.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Applications to close (验结) a production: applied (ApplyKnot), then approved (Knot, which
    /// also marks the production) or refused (Rebacke).
    /// </summary>
    public class ProductionKnotService : IProductionKnotService
    {
        /// <summary>
        /// Id is not in this list, so an insert never writes the knot's Id.
        /// </summary>
        private const string Columns = "ProductionId, AplicationId, AplicationDate, ApproveId, ApproveDate, Status, Remark, RebackReason";

        public bool AddProductionKnotInfo(ProductionKnot knot)
        {
            // The date and status sent by the caller are overwritten, so every new application
            // starts out as ApplyKnot.
            knot.AplicationDate = DateTime.Now;
            knot.Status = (int)ProjectStatusEnum.ApplyKnot;
            return DbHelper.Execute(DbHelper.InsertSql("ProductionKnotInfo", Columns), DbHelper.Params(knot)) > 0;
        }

        public bool ChageKnotStatus(ProductionKnot knot)
        {
            // Both statements share these arguments; Now is read once, so ApproveDate and the
            // production's RealKnotTime get the same value.
            var args = new { knot.Id, knot.Status, knot.ApproveId, knot.RebackReason, Now = DateTime.Now, Applied = (int)ProjectStatusEnum.ApplyKnot, Knot = (int)ProjectStatusEnum.Knot };
            return DbHelper.InTransaction((conn, tx) =>
            {
                // The Status = @Applied guard makes the decision one-shot: deciding an already
                // decided or missing application updates 0 rows and returns false, and Production
                // is not touched.
                if (conn.Execute("UPDATE ProductionKnotInfo SET Status = @Status, ApproveId = @ApproveId, ApproveDate = @Now, RebackReason = @RebackReason WHERE Id = @Id AND Status = @Applied", args, tx) == 0)
                    return false;
                // Only an approval (Knot) reaches the production, found through the application's
                // ProductionId; a refusal changes the application alone.
                if (knot.Status == args.Knot)
                    conn.Execute("UPDATE Production SET Status = @Knot, RealKnotTime = @Now WHERE Id = (SELECT ProductionId FROM ProductionKnotInfo WHERE Id = @Id)", args, tx);
                return true;
            });
        }

        public bool DeleteProductionKnotInfo(List<ProductionKnot> knots)
        {
            // Dapper runs the delete once per list element and sums the affected rows; if 1 of 3
            // ids is missing, 2 ≠ 3 gives false, and an empty list gives 0 == 0, so true.
            return DbHelper.InTransaction((conn, tx) => conn.Execute("DELETE FROM ProductionKnotInfo WHERE Id = @Id", knots, tx) == knots.Count);
        }

        public IEnumerable<ProductionKnot> GetProductionKnotsByProductionId(int productionId)
        {
            // The LEFT JOINs keep an application whose staff or production row is missing, with
            // that name left null; ordering by Id lists applications in insertion order.
            return DbHelper.Query<ProductionKnot>("SELECT k.*, a.Name AS AplicationName, v.Name AS ApproveName, p.Name AS ProductionName FROM ProductionKnotInfo k "
                + "LEFT JOIN StaffInfo a ON a.Id = k.AplicationId LEFT JOIN StaffInfo v ON v.Id = k.ApproveId LEFT JOIN Production p ON p.Id = k.ProductionId WHERE k.ProductionId = @Id ORDER BY k.Id",
                new { Id = productionId });
        }
    }
}
