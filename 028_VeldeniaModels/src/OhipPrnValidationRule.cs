/*
 * Extends the OHIP PRN validation rule entity with unmapped, change-notifying wrappers used for
 * binding. The province code and name are read through the OhipProvince navigation.
 * PaymentPrograms is a comma-joined summary of the linked payment programs, and
 * NotifyOhipRulePrograms is an observable view over OhipRulePrograms. Edits to that view are
 * passed, together with RemovedOhipRulePrograms, to the base OnCollectionChanged. The second
 * partial declares the stored columns and gives a new instance an empty OhipRulePrograms set
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Collections.ObjectModel;
using Veldenia.Models.Attributes;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public partial class OhipPrnValidationRule : AbstractEntity
    {
        /// <summary>
        /// Cached observable copy, built on the first read of NotifyOhipRulePrograms; null until
        /// then.
        /// </summary>
        private ObservableCollection<OhipRuleProgram> _notifyOhipRulePrograms;
        [NotMapped]
        public OhipProvince ProvinceDsgn
        {
            get
            {
                return this.OhipProvince;
            }
            // Replaces the whole province reference and also raises ProvinceCode, because that
            // code is read through this reference.
            set
            {
                this.OhipProvince = value;
                RaisePropertyChanged("ProvinceDsgn");
                RaisePropertyChanged("ProvinceCode");
            }
        }
        [NotMapped]
        [Sort("OhipProvince.ProvCode")]
        public string ProvinceCode
        {
            get
            {
                return this.OhipProvince?.ProvCode;
            }
            // Writes into the attached province itself rather than choosing another one. With no
            // province attached the value is dropped, and an unchanged value raises nothing.
            set
            {
                if (this.OhipProvince == null)
                    return;
                if (value == this.OhipProvince.ProvCode)
                    return;

                this.OhipProvince.ProvCode = value;
                RaisePropertyChanged("ProvinceCode");
            }
        }

        /// <summary>
        /// Null if either the province or its Province reference is missing; the Sort path names
        /// the same chain.
        /// </summary>
        [NotMapped]
        [Sort("OhipProvince.Province.ProvName")]
        public string ProvinceName
        {
            get
            {
                return this.OhipProvince?.Province?.ProvName;
            }
        }

        #region Program & Payee

        [NotMapped]
        [Sort("Rule2")]
        public string PaymentPrograms
        {
            // Joins program names with ", " and puts no separator before the first: programs named
            // A and B give "A, B", and no programs give an empty string.
            get
            {
                string ret = string.Empty;
                if (this.OhipRulePrograms.Any())
                    ret = OhipRulePrograms.Select(p => p.Name).Aggregate("", (string current, string elem) => current + (current == "" ? "" : ", ") + elem);
                return ret;
            }
        }

        [NotMapped]
        public string Rule2Dsgn
        {
            get { return Rule2; }
            set
            {
                this.Rule2 = value;
                RaisePropertyChanged("Rule2Dsgn");
            }

        }

        [NotMapped]
        public ObservableCollection<OhipRuleProgram> NotifyOhipRulePrograms
        {
            // Built once from the items present at the first read, and the cached copy is returned
            // from then on.
            get
            {
                if (_notifyOhipRulePrograms == null)
                {
                    _notifyOhipRulePrograms = new ObservableCollection<OhipRuleProgram>(OhipRulePrograms);
                    _notifyOhipRulePrograms.CollectionChanged += (sender, e) =>
                    {
                        // The handler reads OhipRulePrograms when each change fires and hands the
                        // event, that collection and the removed list to the base class.
                        OnCollectionChanged<OhipRuleProgram>(e, OhipRulePrograms, RemovedOhipRulePrograms);
                    };
                }
                return _notifyOhipRulePrograms;
            }
        }
        /// <summary>
        /// Initialized empty so the handler always has a list to pass.
        /// </summary>
        [NotMapped]
        public List<OhipRuleProgram> RemovedOhipRulePrograms { get; set; } = new List<OhipRuleProgram>();

        #endregion
    }

    public partial class OhipRuleProgram
    {
        /// <summary>
        /// Null when no payment program is attached; otherwise the program's NotifyProgramAndPayee
        /// text, which PaymentPrograms joins.
        /// </summary>
        [NotMapped]
        public string Name
        {
            get
            {
                return OhipPaymentProgram?.NotifyProgramAndPayee;
            }
        }
    }

    public partial class OhipPrnValidationRule
    {
        public OhipPrnValidationRule()
        {
            // Gives a new rule an empty program set so PaymentPrograms and the observable view can
            // read it.
            this.OhipRulePrograms = new HashSet<OhipRuleProgram>();
        }
    
        public int Id { get; set; }
        public bool Enabled { get; set; }
        public string Rule1 { get; set; }
        public string Rule2 { get; set; }
        public string Description { get; set; }
        public Nullable<int> OhipProvinceId { get; set; }
    
        public virtual OhipProvince OhipProvince { get; set; }
        public virtual ICollection<OhipRuleProgram> OhipRulePrograms { get; set; }
    }
}
