/*
 * Builds list rows from each HCAI form's current status log entry. The entry is joined to its
 * invoice or its report, and through the case to the client. Both kinds are projected to one shape
 * and concatenated, and the set filter criteria narrow that union in the database. Forms named in
 * FixDocs are then fetched from the unfiltered union and appended, and every row is mapped to an
 * HcaiTableLineItem.
 */
using System.Collections.Generic;
using System.Linq;
using Hcai.Models;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork
    {
        /// <summary>
        /// Rows of the forms whose current status entry matches the filter: status date within
        /// From..To, the client, the form type and, unless IgnoreHcaiNumber, a known HCAI number.
        /// The forms in FixDocs are added whatever the criteria.
        /// </summary>
        public HcaiTableLineItem[] LoadStatusMap(OcfFilter filter)
        {
            var current = DbContext.HCAIStatusLogs.Where(s => s.IsCurrentStatus);
            // Invoice and report projections list the same members with the same types in the same
            // order so the two can be concatenated; the (int?)null for PlanNo keeps invoices in
            // step with reports.
            var invoices = from s in current
                           join g in DbContext.InvoceGeneralInfoes on s.InvoiceID equals g.InvoiceID
                           join c in DbContext.Client_Case on g.CaseID equals c.CaseID
                           join cl in DbContext.Clients on c.client_id equals cl.client_id
                           select new { s, c, cl, Id = g.InvoiceID, DocDate = g.InvoiceDate, Total = g.InvoiceTotal, ATotal = g.ApprovedAmt, g.Version, PlanNo = (int?)null };
            var reports = from s in current
                          join p in DbContext.PaperWorks on s.ReportID equals p.ReportID
                          join c in DbContext.Client_Case on p.CaseID equals c.CaseID
                          join cl in DbContext.Clients on c.client_id equals cl.client_id
                          select new { s, c, cl, Id = p.ReportID, DocDate = p.CreateDate, Total = p.PlanTotal, ATotal = p.ApprovedAmount, p.Version, p.PlanNo };
            var all = invoices.Concat(reports);

            var selected = all;
            // Each criterion narrows the query only when set: a null date, a zero client id or an
            // empty type leaves it out.
            if (filter.From != null)
                selected = selected.Where(r => r.s.StatusDate >= filter.From.Value);
            if (filter.To != null)
                selected = selected.Where(r => r.s.StatusDate <= filter.To.Value);
            if (filter.ClientId != 0)
                selected = selected.Where(r => r.cl.client_id == filter.ClientId);
            if (!string.IsNullOrEmpty(filter.OcfType))
                selected = selected.Where(r => r.s.OCFType == filter.OcfType);
            // Without IgnoreHcaiNumber, forms whose current status has a null or empty HCAI number
            // are dropped.
            if (!filter.IgnoreHcaiNumber)
                selected = selected.Where(r => r.s.HCAIDocNumber != null && r.s.HCAIDocNumber != "");

            var rows = selected.ToList();
            // Ids become doubles to match the form id and are deduplicated; with no FixDocs the
            // list is empty and nothing is appended.
            var fixIds = filter.FixDocs?.Select(d => (double)d.Id).Distinct().ToList() ?? new List<double>();
            if (fixIds.Any())
            {
                // Candidates come from the unfiltered union, so fix forms appear even when the
                // filter excluded them. A candidate is kept only if a FixDocs entry has its id and
                // a case-insensitively equal type, and it is skipped when rows already holds that
                // id and type, compared exactly. Example: FixDocs {5, OCF18} fetches every current
                // row with id 5 but keeps only the OCF18 one.
                rows.AddRange(all.Where(r => fixIds.Contains(r.Id)).ToList()
                    .Where(r => filter.FixDocs.Any(d => d.Id == (long)r.Id && string.Equals(d.OcfType, r.s.OCFType, System.StringComparison.OrdinalIgnoreCase))
                                && !rows.Any(x => x.Id == r.Id && x.s.OCFType == r.s.OCFType)));
            }

            // A missing document date falls back to the status date, missing totals become 0, a
            // null Archived counts as false and any non-zero LockStatus as locked.
            return rows.Select(r => new HcaiTableLineItem
            {
                OCFType = r.s.OCFType,
                OCFID = (long)r.Id,
                OCFStatus = r.s.OCFStatus,
                DocumentDate = r.DocDate ?? r.s.StatusDate,
                RecordDate = r.s.RecordDate,
                StatusDay = r.s.StatusDate,
                StatusTime = r.s.StatusTime,
                Archived = r.s.Archived == true,
                client_id = r.cl.client_id,
                last_name = r.cl.last_name,
                first_name = r.cl.first_name,
                CaseID = r.c.CaseID,
                MVAInsName = r.c.MVACompanyName,
                MVAAFirstName = r.c.MVAAdjFirstName,
                MVAALastName = r.c.MVAAdjLastName,
                EHC1CompanyName = r.c.EHC1CompanyName,
                EHC2CompanyName = r.c.EHC2CompanyName,
                Total = r.Total ?? 0,
                ATotal = r.ATotal ?? 0,
                InvoiceVersion = r.Version,
                PlanNo = r.PlanNo,
                HCAINumber = r.s.HCAIDocNumber,
                LockStatus = r.s.LockStatus != 0,
                ErrorMsg = r.s.ErrorMsg
            }).ToArray();
        }
    }
}
