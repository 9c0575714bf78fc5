/*
 * Model classes for an adjudicated invoice and the invoice it answers. PAYMENT_REASON and
 * ADJUDICATED_INVOICE share the same type, status and paid-amount strings. Both point back to what
 * was sent through SUBMITTED_INVOICE_ELEMENT_REFERENCE, which pairs a SUBMITTED_INVOICE_GROUP with
 * one SUBMITTED_INVOICE_ELEMENT_DETAILS. Line-level results sit in
 * ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM, reached through COMPONENT_INVOICE_ELEMENT. Every nested
 * object and list is created when its owner is constructed and has a private setter, so callers
 * fill the graph in place and never meet a null branch.
 */
using System;
using System.Collections.Generic;

namespace EClaimsLib.Model.Predetermination
{
    public class PAYMENT_REASON
    {
        public string ADJUDICATED_RESULTS_IDENTIFIER_ROOT { get; set; }

        public string ADJUDICATED_RESULTS_IDENTIFIER_EXT { get; set; }

        public string INVOICE_TYPE_CD { get; set; }

        public string INVOICE_TYPE_CD_SYS { get; set; }

        public string INVOICE_TYPE_ORIG { get; set; }

        public string STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE { get; set; }

        public string PAID_AMOUNT_VALUE { get; set; }

        public ADJUDICATOR ADJUDICATOR { get; private set; } = new ADJUDICATOR();

        public POLICY POLICY { get; private set; } = new POLICY();

        /// <summary>
        /// PAYMENT_REASON holds a single component element, whereas ADJUDICATED_INVOICE keeps a
        /// list of them. Code copying data between the two must choose one line item or loop over
        /// the list.
        /// </summary>
        public COMPONENT_INVOICE_ELEMENT COMPONENT_INVOICE_ELEMENT { get; private set; } = new COMPONENT_INVOICE_ELEMENT();

        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();

        public SUBMITTED_INVOICE_ELEMENT_REFERENCE SUBMITTED_INVOICE_ELEMENT_REFERENCE { get; private set; } = new SUBMITTED_INVOICE_ELEMENT_REFERENCE();

        /// <summary>
        /// Each entry pairs a reason with information codes. The list starts empty and is filled
        /// with Add, since the setter is private.
        /// </summary>
        public List<ADJUDICATION_AND_INFORMATION_CODES> ADJUDICATION_AND_INFORMATION_CODES { get; private set; } = new List<ADJUDICATION_AND_INFORMATION_CODES>();
    }

    /// <summary>
    /// Marked [Serializable], unlike the other classes in this file. The attribute applies only to
    /// this class, not to the nested types it holds.
    /// </summary>
    [Serializable]
    public class ADJUDICATED_INVOICE
    {
        public string INVOICE_TYPE_CD { get; set; }

        public string INVOICE_TYPE_CD_SYS { get; set; }

        public string INVOICE_TYPE_ORIG { get; set; }

        public string STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE { get; set; }

        public string PAID_AMOUNT_VALUE { get; set; }

        /// <summary>
        /// Unlike PAYMENT_REASON, this class carries an adjudication results code trio (CD, CD_SYS,
        /// ORIG) but no ADJUDICATED_RESULTS_IDENTIFIER ROOT/EXT pair.
        /// </summary>
        public string ADJUDICATION_RESULTS_CODE_CD { get; set; }

        public string ADJUDICATION_RESULTS_CODE_CD_SYS { get; set; }

        public string ADJUDICATION_RESULTS_CODE_ORIG { get; set; }

        public ADJUDICATOR ADJUDICATOR { get; private set; } = new ADJUDICATOR();

        public POLICY POLICY { get; private set; } = new POLICY();

        public List<COMPONENT_INVOICE_ELEMENT> COMPONENT_INVOICE_ELEMENT { get; private set; } = new List<COMPONENT_INVOICE_ELEMENT>();

        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();

        public SUBMITTED_INVOICE_ELEMENT_REFERENCE SUBMITTED_INVOICE_ELEMENT_REFERENCE { get; private set; } = new SUBMITTED_INVOICE_ELEMENT_REFERENCE();

        public List<ADJUDICATION_AND_INFORMATION_CODES> ADJUDICATION_AND_INFORMATION_CODES { get; private set; } = new List<ADJUDICATION_AND_INFORMATION_CODES>();
    }

    public class ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM
    {
        public string ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT { get; set; }

        public string ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT { get; set; }

        public string ADJUDICATED_PRODUCT_SERVICE_CODE_CD { get; set; }

        public string ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS { get; set; }

        public string ADJUDICATED_PRODUCT_SERVICE_CODE_ORIG { get; set; }

        /// <summary>
        /// Quantity, unit price and line amount are all strings with separate unit fields. Nothing
        /// in this class parses them or checks that they agree, so any arithmetic is left to the
        /// caller.
        /// </summary>
        public string ADJUDICATED_UNIT_QUANTITY_VALUE { get; set; }

        public string ADJUDICATED_UNIT_QUANTITY_UNIT { get; set; }

        public string ADJUDICATED_UNIT_PRICE_AMOUNT { get; set; }

        public string ADJUDICATED_UNIT_PRICE_DENOMINATOR { get; set; }

        public string ADJUDICATED_UNIT_PRICE_DENOMINATOR_UNIT { get; set; }

        public string ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE { get; set; }

        public string ADJUDICATION_RESULT_CODE_CD { get; set; }

        public string ADJUDICATION_RESULT_CODE_CD_SYS { get; set; }

        public string ADJUDICATION_RESULT_CODE_ORIG { get; set; }

        /// <summary>
        /// Created together with the line item, so FACTOR_NUMBER is never null here, even when no
        /// factor was supplied.
        /// </summary>
        public FACTOR_NUMBER FACTOR_NUMBER { get; private set; } = new FACTOR_NUMBER();

        public List<REQUIRED_ACTION> REQUIRED_ACTION { get; private set; } = new List<REQUIRED_ACTION>();

        public SUBMITTED_INVOICE_ELEMENT_REFERENCE SUBMITTED_INVOICE_ELEMENT_REFERENCE { get; private set; } = new SUBMITTED_INVOICE_ELEMENT_REFERENCE();

        public List<ADJUDICATION_AND_INFORMATION_CODES> ADJUDICATION_AND_INFORMATION_CODES { get; private set; } = new List<ADJUDICATION_AND_INFORMATION_CODES>();
    }

    /// <summary>
    /// Wrapper whose only member is one line item, built eagerly.
    /// </summary>
    public class COMPONENT_INVOICE_ELEMENT
    {
        public ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM { get; private set; } = new ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM();
    }

    public class SUBMITTED_INVOICE_ELEMENT_DETAILS
    {
        public string SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT { get; set; }

        public string SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT { get; set; }

        public string SUBMITTED_PRODUCT_SERVICE_CODE_CD { get; set; }

        public string SUBMITTED_PRODUCT_SERVICE_CODE_CD_SYS { get; set; }

        public string SUBMITTED_PRODUCT_SERVICE_CODE_ORIG { get; set; }

        public string SUBMITTED_INVOICE_LINE_AMOUNT_VALUE { get; set; }
    }

    public class SUBMITTED_INVOICE_GROUP
    {
        public string INVOICE_GROUPING_IDENTIFIER_ROOT { get; set; }

        public string INVOICE_GROUPING_IDENTIFIER_EXT { get; set; }

        public string INVOICE_TYPE_CD { get; set; }

        public string INVOICE_TYPE_CD_SYS { get; set; }

        public string INVOICE_TYPE_ORIG { get; set; }

        public string INVOICE_SUBTOTAL_VALUE { get; set; }
    }

    /// <summary>
    /// Both parts are built with the reference. A reference to the submitted invoice therefore
    /// always has a group object and a details object, though all their fields may still be null.
    /// </summary>
    public class SUBMITTED_INVOICE_ELEMENT_REFERENCE
    {
        public SUBMITTED_INVOICE_GROUP SUBMITTED_INVOICE_GROUP { get; private set; } = new SUBMITTED_INVOICE_GROUP();

        public SUBMITTED_INVOICE_ELEMENT_DETAILS SUBMITTED_INVOICE_ELEMENT_DETAILS { get; private set; } = new SUBMITTED_INVOICE_ELEMENT_DETAILS();
    }
}
