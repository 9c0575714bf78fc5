/*
 * Holds a tax code with its status, description, GST and PST rates, and a ServiceCode set the
 * constructor starts empty. Only the wrapper properties ending in Member carry DataMember, so a
 * DataContract serializer writes and reads the five scalar values through them. ServiceCodes is
 * left out of the contract. Each wrapper reads and writes straight through to its matching
 * property, so both names always show the same value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using UniversalCommunications;

namespace Veldenia.Models
{
	[Serializable]
	[DataContract]
	public class Tax
	{
		public Tax()
		{
			ServiceCodes = new HashSet<ServiceCode>();
		}

		public string TaxCode { get; set; }
		public short? TaxStatus { get; set; }
		public string TaxDescription { get; set; }
		public double? GSTRate { get; set; }
		public double? PSTRate { get; set; }
		public virtual ICollection<ServiceCode> ServiceCodes { get; set; }

		[DataMember]
		public string TaxCodeMember
		{
			get { return TaxCode; }
			set { TaxCode = value; }
		}

		[DataMember]
		public short? TaxStatusMember
		{
			get { return TaxStatus; }
			set { TaxStatus = value; }
		}

		[DataMember]
		public string TaxDescriptionMember
		{
			get { return TaxDescription; }
			set { TaxDescription = value; }
		}

		[DataMember]
		public double? GSTRateMember
		{
			get { return GSTRate; }
			set { GSTRate = value; }
		}

		[DataMember]
		public double? PSTRateMember
		{
			get { return PSTRate; }
			set { PSTRate = value; }
		}

	}
}
