using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class StockService : IStockService
    {
        /// <summary>
        /// Checks the stock against the devices in storage: every device that has stock records
        /// gets a stock row, and each stock row's Num is set to the device's records that are
        /// neither out of storage nor scrapped.
        /// </summary>
        public void CheckedStock()
        {
            DbHelper.Execute("INSERT INTO StockInfo (DeviceId, Num) SELECT DISTINCT DeviceId, 0 FROM DeviceStock WHERE DeviceId NOT IN (SELECT DeviceId FROM StockInfo)");
            DbHelper.Execute("UPDATE StockInfo SET Num = (SELECT COUNT(*) FROM DeviceStock WHERE DeviceStock.DeviceId = StockInfo.DeviceId AND DeviceStock.IsOutStock = 0 AND DeviceStock.IsScrap = 0)");
        }
    }
}
