/*
 * Groups an OCF report id with the applicant, auto insurer and two EHC insurer names, plus a
 * total, an A total and a plan number, each of which may be absent.
 */
namespace Hcai.Models
{
    public class OcfCommonFields
    {
        public double ReportID { get; set; }

        public string MVAAFirstName { get; set; }

        public string MVAALastName { get; set; }

        public string MVAInsName { get; set; }

        public double? Total { get; set; }

        public double? ATotal { get; set; }

        public int? PlanNo { get; set; }

        public string Ehc1InsName { get; set; }

        public string Ehc2InsName { get; set; }
    }
}
