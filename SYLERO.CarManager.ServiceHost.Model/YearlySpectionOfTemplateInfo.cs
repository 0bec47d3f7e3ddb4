/*
 * A template holds YearlyInspectionGroupInfo groups, and each group holds YearlySpectionItemInfo
 * items. It also carries plain id-and-name pairs for the system, factory, applicant and approver.
 */
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class YearlySpectionOfTemplateInfo
    {
        public YearlySpectionOfTemplateInfo()
        {
            // Starts empty, so a new template can take groups at once.
            YearlyInspectionGroupInfos = new List<YearlyInspectionGroupInfo>();
        }
        public int Id { get; set; }
        public string No { get; set; }
        public string Name { get; set; }
        public int SystemId { get; set; }
        public string ProductionSystemNo { get; set; }
        public string ProductionSystemName { get; set; }
        public string ProductionSystemModel { get; set; }
        public int ProductionSystemTypeId { get; set; }
        public string ProductionSystemTypeName { get; set; }
        public int DefineId { get; set; }
        public string DefineName { get; set; }
        public int FactoryId { get; set; }
        public string FactoryName { get; set; }
        /// <summary>
        /// ProjectStatusEnum.None is -1, so an unset Status reads as Add (0), not None.
        /// </summary>
        public ProjectStatusEnum Status { get; set; }
        public int ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        /// <summary>
        /// Unset dates stay DateTime.MinValue, since DateTime is a value type.
        /// </summary>
        public DateTime AppliactionDate { get; set; }
        public int ApproveId { get; set; }
        public string ApproveName { get; set; }
        public DateTime ApproveDate { get; set; }
        public int LoginStaffId { get; set; }
        public int HistoryId { get; set; }
        public string RebackReasson { get; set; }
        public List<YearlyInspectionGroupInfo> YearlyInspectionGroupInfos { get; set; }
    }
}
