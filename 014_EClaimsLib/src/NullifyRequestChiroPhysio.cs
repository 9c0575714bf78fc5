/*
 * Builds the request body for a nullify call. The constructor stores a NullifyRequestData as TD.
 * The overridden hook then writes its invoice values and an event-reason section into the API
 * object it is given.
 */
using NLog;
using static eClaimsAPI.Api;
using EClaimsLib.Model;

namespace EClaimsLib
{
    public class NullifyRequestChiroPhysio : RequestChiroPhysioBase
    {
        public NullifyRequestChiroPhysio()
        {
            InitializeRequestData();
        }

        /// <summary>
        /// TD is assigned here in the constructor, so the cast of TD to NullifyRequestData in
        /// EventReason finds the right type unless TD is replaced later.
        /// </summary>
        private void InitializeRequestData()
        {
            NullifyRequestData retval = this.CreateDispatchData<NullifyRequestData>();

            TD = retval;
        }
        protected override void AddCustomFieldsToTelusApi(eClaimsAPI.Api._Api telusApi)
        {
            // The five invoice values are written before EventReason runs, so they sit outside the
            // event-reason section that it opens and closes.
            telusApi.setValue("INVOICE_GROUPING_IDENTIFIERS_ROOT", TD.INVOICE_GROUPING_IDENTIFIERS_ROOT, false);
            telusApi.setValue("INVOICE_GROUPING_IDENTIFIERS_EXT", TD.INVOICE_GROUPING_IDENTIFIERS_EXT, false);
            telusApi.setValue("INVOICE_TYPE_CD", TD.INVOICE_TYPE_CD, false);
            telusApi.setValue("INVOICE_TYPE_CD_SYS", TD.INVOICE_TYPE_CD_SYS, false);
            telusApi.setValue("INVOICE_SUBTOTAL_VALUE", TD.INVOICE_SUBTOTAL_VALUE, false);

            EventReason(telusApi);
        }
        protected virtual void EventReason(eClaimsAPI.Api._Api telusApi)
        {
            // If TD holds another type, the as-cast yields null and the next line throws.
            NullifyRequestData data = TD as NullifyRequestData;

            // The two reason codes are set between addSection and endSection, both given the same
            // section value, so they belong to that section.
            telusApi.addSection(data.EVENT_REASON__Section);

            telusApi.setValue("EVENT_REASON_CD", data.EVENT_REASON_CD, false);
            telusApi.setValue("EVENT_REASON_CD_SYS", data.EVENT_REASON_CD_SYS, false);

            telusApi.endSection(data.EVENT_REASON__Section);
        }
    }
}
