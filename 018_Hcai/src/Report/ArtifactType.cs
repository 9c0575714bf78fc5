/*
 * Two enums: list kinds, and report modes such as open, print and send.
 */
namespace Hcai.Report
{
    public enum ListTypeEnum { No, Updated, Searched, FailedOnSubmit }
    public enum ReportModeEnum { Disign, Open, Print, Send }
}
