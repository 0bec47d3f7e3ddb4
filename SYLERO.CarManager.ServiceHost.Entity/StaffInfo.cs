/*
 * An employee record of plain string properties keyed by Id; Session.AllStaffInfos holds the list
 * of these.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 员工
    /// </summary>
    public class StaffInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public string Name { get; set; }
        public string Sex { get; set; }
        public string Phone { get; set; }
        public string Department { get; set; }
        public string Position { get; set; }
        public string Remark { get; set; }
    }
}
