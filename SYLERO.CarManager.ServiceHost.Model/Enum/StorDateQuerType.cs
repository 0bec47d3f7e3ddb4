/*
 * Date kinds a StorageQueryParam carries in StorDateQuerType, alongside StartDate and EndDate.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    public enum StorDateQuerType
    {
        CreatDate,
        ApplicationDate,
        ApprovalDate,
        InOrOutDate,
        OrderDate
    }
}
