/*
 * Data holders for an earlier adjudication result: PREVIOUS_ADJUDICATION_RESULTS wraps one
 * ADJUDICATED_INVOICE_ELEMENT_GROUP, which holds one PAYMENT_INTENT_REASON. Creating the root
 * object builds the whole chain.
 */
namespace EClaimsLib.Model.Nullify
{
    public class PAYMENT_INTENT_REASON
    {
        public string TOTAL_INTENT_PAYMENT_AMOUNT_VALUE { get; set; }

        /// <summary>
        /// Nested members have private setters and are created at construction, so they are never
        /// null through this class. Callers set values on the existing instance rather than
        /// replacing it.
        /// </summary>
        public PAYMENT_INTENT_DATE_TIME PAYMENT_INTENT_DATE_TIME { get; private set; } = new PAYMENT_INTENT_DATE_TIME();

        public PAYEE_IDENTIFICATION PAYEE_IDENTIFICATION { get; private set; } = new PAYEE_IDENTIFICATION();

        public PAYOR_ORGANIZATION PAYOR_ORGANIZATION { get; private set; } = new PAYOR_ORGANIZATION();
    }

    public class ADJUDICATED_INVOICE_ELEMENT_GROUP
    {
        public string ADJUDICATED_RESULTS_IDENTIFIER_ROOT { get; set; }

        public string ADJUDICATED_RESULTS_IDENTIFIER_EXT { get; set; }

        public string INVOICE_TYPE_CD { get; set; }

        public string INVOICE_TYPE_CD_SYS { get; set; }

        public string INVOICE_TYPE_ORIG { get; set; }

        public string STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE { get; set; }

        public string PAID_AMOUNT_VALUE { get; set; }

        /// <summary>
        /// Amounts here and in PAYMENT_INTENT_REASON are kept as text, and nothing in these classes
        /// parses or checks them.
        /// </summary>
        public PAYMENT_INTENT_REASON PAYMENT_INTENT_REASON { get; private set; } = new PAYMENT_INTENT_REASON();
    }

    public class PREVIOUS_ADJUDICATION_RESULTS
    {
        public ADJUDICATED_INVOICE_ELEMENT_GROUP ADJUDICATED_INVOICE_ELEMENT_GROUP { get; private set; } = new ADJUDICATED_INVOICE_ELEMENT_GROUP();
    }
}
