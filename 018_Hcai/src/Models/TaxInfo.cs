/*
 * Chooses a tax code and GST and PST values from whether each input amount is positive and, when
 * only GST applies, from the OCF date. The input amounts are only tested for being above zero, and
 * their values are never copied.
 */
using System;

namespace Hcai.Models
{
    public class TaxInfo
    {
        public string ItemTaxID { get; private set; } = "";
        public double GST { get; set; }
        public double PST { get; set; }

        /// <summary>
        /// Factory method
        /// </summary>
        public static TaxInfo Create(DateTime ocfDate, double? gstValue, double? pstValue)
        {
            // When neither amount is positive, ItemTaxID stays "" and both values stay 0.
            TaxInfo p = new TaxInfo();
            var gst = (gstValue.HasValue && gstValue.Value > 0);
            var pst = (pstValue.HasValue && pstValue.Value > 0);

            // When both amounts are positive, this branch applies and the date is ignored.
            if (gst && pst)
            {
                p.ItemTaxID = "S";
                p.GST = 7.0;
                p.PST = 8.0;               
            }
            else if (pst)
            {
                p.ItemTaxID = "P";
                p.PST = 8.0;
                p.GST = 0.0;
            }
            else if (gst)
            {
                // The date matters only when GST alone is positive. Dates before July 2011 give
                // "G" with 7.0. For example, 15 July 2011 falls through to the Month check and
                // gives "H" with 13.0, as does any later year.
                if (ocfDate.Year < 2011)
                {
                    p.ItemTaxID = "G";
                    p.GST = 7.0;
                    p.PST = 0.0;
                }
                else if (ocfDate.Year == 2011)
                {
                    if (ocfDate.Month < 7)
                    {
                        p.ItemTaxID = "G";
                        p.GST = 7.0;
                        p.PST = 0.0;
                    }
                    else
                    {
                        p.ItemTaxID = "H";
                        p.GST = 13.0;
                        p.PST = 0.0;
                    }
                }
                else
                {
                    p.ItemTaxID = "H";
                    p.GST = 13.0;
                    p.PST = 0.0;
                }
            }

            return p;
        }
    }
}
