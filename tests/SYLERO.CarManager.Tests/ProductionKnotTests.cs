/*
 * Integration test of production completion applications through the ProductionKnot actions. It
 * creates a production and two applications for it, approves one, and then deletes all of them.
 * Along the way it checks the names and statuses read back, a repeated approval, an unknown id and
 * a wrong token. ProductionSeed provides the token, the staff rows, the production payload and the
 * answer checks.
 */
using System;
using System.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class ProductionKnotTests
    {
        readonly Host host;

        public ProductionKnotTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void ApplyApproveOnceAndDelete()
        {
            // A full 32-digit GUID key keeps the two staff names distinct from those of other
            // runs.
            string token = ProductionSeed.Token(host), key = Guid.NewGuid().ToString("N");
            int staff = ProductionSeed.Staff(host, "申请" + key), manager = ProductionSeed.Staff(host, "审批" + key);
            int production = (int)ProductionSeed.Ok(host.Post("Production/AddProductionInfo", new { Token = token, Data = ProductionSeed.Production(key, "验结", staff, staff) }))["Id"];

            // Two applications by the same staff are both accepted, the second one without a
            // remark, and both are listed for the production.
            Assert.True((bool)ProductionSeed.Ok(host.Post("ProductionKnot/AplicationKnotProduction", new { Token = token, Data = new { ProductionId = production, AplicationId = staff, Remark = "完工" } })));
            Assert.True((bool)ProductionSeed.Ok(host.Post("ProductionKnot/AplicationKnotProduction", new { Token = token, Data = new { ProductionId = production, AplicationId = staff } })));
            var knots = ProductionSeed.Ok(host.Get("ProductionKnot/GetProductionKnotsByProductionId?productionId=" + production + "&token=" + token));
            Assert.Equal(2, knots.Count());
            Assert.Equal("申请" + key, (string)knots[0]["AplicationName"]);
            Assert.Equal("验结", (string)knots[0]["ProductionName"]);
            // The first listed application carries the applicant's name, the production's name and
            // Status 10.
            Assert.Equal(10, (int)knots[0]["Status"]);

            // Approving (Knot) closes the production; an application is decided only once.
            var approve = new { Token = token, Data = new { Id = (int)knots[0]["Id"], Status = 11, ApproveId = manager } };
            Assert.True((bool)ProductionSeed.Ok(host.Post("ProductionKnot/ApproveKnotProduction", approve)));
            ProductionSeed.Fails(host.Post("ProductionKnot/ApproveKnotProduction", approve));
            // The approver's name is read back from the staff row made above.
            Assert.Equal("审批" + key, (string)ProductionSeed.Ok(host.Get("ProductionKnot/GetProductionKnotsByProductionId?productionId=" + production + "&token=" + token))[0]["ApproveName"]);
            Assert.Equal(11, (int)ProductionSeed.Ok(host.Get("Production/GetProductionById?id=" + production + "&token=" + token))["Status"]);

            // The ids read before approval are used to delete both applications, leaving the list
            // empty. An unknown id fails, and a wrong token fails with 100000005.
            Assert.True((bool)ProductionSeed.Ok(host.Post("ProductionKnot/DeleteKnotProduction", new { Token = token, Data = knots.Select(k => new { Id = (int)k["Id"] }) })));
            Assert.Empty(ProductionSeed.Ok(host.Get("ProductionKnot/GetProductionKnotsByProductionId?productionId=" + production + "&token=" + token)));
            ProductionSeed.Fails(host.Post("ProductionKnot/DeleteKnotProduction", new { Token = token, Data = new[] { new { Id = -1 } } }));
            ProductionSeed.Fails(host.Get("ProductionKnot/GetProductionKnotsByProductionId?productionId=" + production + "&token=wrong"), 100000005);
        }
    }
}
