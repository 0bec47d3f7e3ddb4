/*
 * Declares adding a ProductionKnot, changing its status, deleting a list of knots and reading the
 * knots of a production by its id.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IProductionKnotService
    {
        bool AddProductionKnotInfo(ProductionKnot knot);
        bool ChageKnotStatus(ProductionKnot knot);
        bool DeleteProductionKnotInfo(List<ProductionKnot> knots);
        IEnumerable<ProductionKnot> GetProductionKnotsByProductionId(int productionId);
    }
}
