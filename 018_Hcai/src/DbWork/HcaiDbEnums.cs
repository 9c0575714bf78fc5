namespace Hcai.DbWork
{
    /// <summary>
    /// Plan status stored in PaperWork.PlanStatus once HCAI has accepted the plan.
    /// </summary>
    public enum OCFResponseStatus
    {
        VALID = 1
    }

    /// <summary>
    /// IsAmountRefused flag of an invoice; the other readers compare it with 1.
    /// </summary>
    public enum EnumRefusedByP
    {
        NotRefused = 0,
        Refused = 1
    }

    /// <summary>
    /// ItemVCForShow of an OCF23 goods and services line: 2 marks the supplementary lines, as on
    /// the OCF21C invoice lines.
    /// </summary>
    public enum PAFItemTypeEnum_OCF23
    {
        Supplementary = 2
    }
}
