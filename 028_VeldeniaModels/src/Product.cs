/*
 * Exposes the product row through IActivityOrProduct. The unmapped properties map its lower-case
 * and snake-case columns onto the shared names. Units, service code and fee come from the ehc
 * columns, and WsibServiceCode and WsibFee come from the wsib columns. Category, type, header,
 * unit of measure and plan category are fixed values rather than data. The second partial declares
 * the stored columns, with one measure, units, service code, fee and tax id set for each payer
 * prefix.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public partial class Product: IActivityOrProduct
    {
        /// <summary>
        /// Product ids are strings, so ItemId passes product_id through unchanged.
        /// </summary>
        [NotMapped]
        public string ItemId
        {
            get
            {
                return this.product_id;
                
            }
        }

        [NotMapped]
        public string Description
        {
            get
            {
                return this.product_name;
            }
        }
        /// <summary>
        /// Always the Good constant; measure columns such as ehcMeasure and measurement_unit are
        /// not consulted.
        /// </summary>
        [NotMapped]
        public string UnitOfMeasure
        {
            get
            {
                return Good;
            }
        }

        /// <summary>
        /// Units come from the ehc set; ohipUnits, wsibUnits and the plain unit column are not
        /// used.
        /// </summary>
        [NotMapped]
        public double? Unit
        {
            get
            {
                return this.ehcUnits;
            }
        }

        [NotMapped]
        public string ServiceCode
        {
            get
            {
                return this.ehcServiceCode;
            }
        }

        [NotMapped]
        public string WsibServiceCode
        {
            get
            {
                return this.wsibServiceCode;
            }
        }

        /// <summary>
        /// These constants back UnitOfMeasure, Category, Type and CategoryHeader.
        /// </summary>
        [NotMapped]
        public const string Good = "gd";
        [NotMapped]
        public const string CategoryProduct = "Product";
        [NotMapped]
        public const string CategoryActivityHeader = "Products";

        /// <summary>
        /// Category and Type both return CategoryProduct, so every product reports the same value
        /// for each; CategoryHeader returns CategoryActivityHeader instead.
        /// </summary>
        [NotMapped]
        public string Category
        {
            get
            {
                return CategoryProduct;
            }
        }
        [NotMapped]
        public string Type
        {
            get
            {
                return CategoryProduct;
            }
        }
        /// <summary>
        /// Null when the ehcFee column is null; no default fee is filled in.
        /// </summary>
        [NotMapped]
        public double? EhcFee
        {
            get
            {
                return ehcFee;
            }
        }
        [NotMapped]
        public double? WsibFee
        {
            get
            {
                return wsibFee;
            }
        }
        /// <summary>
        /// The same fixed plan category for every product.
        /// </summary>
        [NotMapped]
        public string PlanCategory
        {
            get
            {
                return "Other";
            }
        }
        [NotMapped]
        public string CategoryHeader
        {
            get
            {
                return CategoryActivityHeader;
            }
        }

    }

    public partial class Product
    {
        /// <summary>
        /// Each of the prefixes ehc, ohip, mva, private, sf and wsib repeats the same five columns.
        /// Only the ehc and wsib sets are read by the unmapped properties above.
        /// </summary>
        public string product_id { get; set; }
        public string product_name { get; set; }
        public Nullable<short> chkBalanceInStock { get; set; }
        public Nullable<double> balance_in_stock { get; set; }
        public string measurement_unit { get; set; }
        public Nullable<double> unit { get; set; }
        public Nullable<short> status { get; set; }
        public string ehcMeasure { get; set; }
        public Nullable<double> ehcUnits { get; set; }
        public string ehcServiceCode { get; set; }
        public Nullable<double> ehcFee { get; set; }
        public string ehcTaxID { get; set; }
        public string ohipMeasure { get; set; }
        public Nullable<double> ohipUnits { get; set; }
        public string ohipServiceCode { get; set; }
        public Nullable<double> ohipFee { get; set; }
        public string ohipTaxID { get; set; }
        public string mvaMeasure { get; set; }
        public Nullable<double> mvaUnits { get; set; }
        public string mvaServiceCode { get; set; }
        public Nullable<double> mvaFee { get; set; }
        public string mvaTaxID { get; set; }
        public string privateMeasure { get; set; }
        public Nullable<double> privateUnits { get; set; }
        public string privateServiceCode { get; set; }
        public Nullable<double> privateFee { get; set; }
        public string privateTaxID { get; set; }
        public string sfMeasure { get; set; }
        public Nullable<double> sfUnits { get; set; }
        public string sfServiceCode { get; set; }
        public Nullable<double> sfFee { get; set; }
        public string sfTaxID { get; set; }
        public string wsibMeasure { get; set; }
        public Nullable<double> wsibUnits { get; set; }
        public string wsibServiceCode { get; set; }
        public Nullable<double> wsibFee { get; set; }
        public string wsibTaxID { get; set; }
        public string Make { get; set; }
        public string ModelNo { get; set; }
        public string SerialNo { get; set; }
        public Nullable<double> OrderPrice { get; set; }
        public string OHIPSpecialty { get; set; }
    }
}
