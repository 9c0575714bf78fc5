/*
 * Holds a service code with its fees, flags and tax settings, and adds unmapped members for data
 * binding. Two cached observable views copy the eClaims and WSIB provider-type relation sets. Each
 * change made through a view is passed, together with the current mapped set and a removed-items
 * list, to the inherited OnCollectionChanged. Three wrappers over IsTaxCode, POCCode and TaxCode
 * skip writes of an unchanged value. They also stop the tax and POC flags from both being set
 * through them, and they fill or clear TaxCode along with the tax flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Veldenia.Models.AbstractLayer;
using Veldenia.Models.Attributes;

namespace Veldenia.Models
{
    public class ServiceCode : AbstractEntity
    {
        public const string NotApplicableTaxCode = "O";
        /// <summary>
        /// IsTaxCodeNotified writes this value into TaxCode when the tax flag turns on.
        /// </summary>
        public const string DefaultTaxCode = "H";
        private ObservableCollection<EClaimsServeCodeToProviderTypeRelation> _notifyEClaimsServeCodeToProviderTypeRelations;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public ObservableCollection<EClaimsServeCodeToProviderTypeRelation> NotifyEClaimsServeCodeToProviderTypeRelations
        {
            get
            {
                // The view is built on first read and then cached. It copies the mapped set's
                // items at that moment, so a later replacement of
                // EClaimsServeCodeToProviderTypeRelations is not seen here. A null mapped set
                // would make the ObservableCollection constructor throw.
                if (_notifyEClaimsServeCodeToProviderTypeRelations == null)
                {
                    _notifyEClaimsServeCodeToProviderTypeRelations = new ObservableCollection<EClaimsServeCodeToProviderTypeRelation>(EClaimsServeCodeToProviderTypeRelations);
                    // The handler reads the mapped set and the removed list each time a change
                    // fires. Edits made straight to the mapped set raise nothing here.
                    _notifyEClaimsServeCodeToProviderTypeRelations.CollectionChanged += (sender, e) =>
                    {
                        // The cast returns the List that the removed-list getter creates.
                        OnCollectionChanged<EClaimsServeCodeToProviderTypeRelation>(e, EClaimsServeCodeToProviderTypeRelations, RemovedEClaimsServeCodeToProviderTypeRelations as IList<EClaimsServeCodeToProviderTypeRelation>);
                    };
                }
                return _notifyEClaimsServeCodeToProviderTypeRelations;
            }
        }
        private List<EClaimsServeCodeToProviderTypeRelation> _removedEClaimsServeCodeToProviderTypeRelations;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<EClaimsServeCodeToProviderTypeRelation> RemovedEClaimsServeCodeToProviderTypeRelations
        {
            get
            {
                // The list is created once, on first read, so every read returns the same list.
                if (_removedEClaimsServeCodeToProviderTypeRelations == null)
                {
                    _removedEClaimsServeCodeToProviderTypeRelations = new List<EClaimsServeCodeToProviderTypeRelation>();
                }
                return _removedEClaimsServeCodeToProviderTypeRelations;
            }
        }

        private ObservableCollection<EClaimsWSIBServeCodeToProviderTypeRelation> _notifyEClaimsWsibServeCodeToProviderTypeRelations;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public ObservableCollection<EClaimsWSIBServeCodeToProviderTypeRelation> NotifyEClaimsWsibServeCodeToProviderTypeRelations
        {
            get
            {
                if (_notifyEClaimsWsibServeCodeToProviderTypeRelations == null)
                {
                    // This works like the eClaims view above: the same cached copy and the same
                    // handler, but over the WSIB set.
                    _notifyEClaimsWsibServeCodeToProviderTypeRelations = new ObservableCollection<EClaimsWSIBServeCodeToProviderTypeRelation>(EClaimsWSIBServeCodeToProviderTypeRelations);
                    _notifyEClaimsWsibServeCodeToProviderTypeRelations.CollectionChanged += (sender, e) =>
                    {
                        OnCollectionChanged<EClaimsWSIBServeCodeToProviderTypeRelation>(e, EClaimsWSIBServeCodeToProviderTypeRelations, RemovedEClaimsWsibServeCodeToProviderTypeRelations as IList<EClaimsWSIBServeCodeToProviderTypeRelation>);
                    };
                }
                return _notifyEClaimsWsibServeCodeToProviderTypeRelations;
            }
        }
        private List<EClaimsWSIBServeCodeToProviderTypeRelation> _removedEClaimsWsibServeCodeToProviderTypeRelations;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<EClaimsWSIBServeCodeToProviderTypeRelation> RemovedEClaimsWsibServeCodeToProviderTypeRelations
        {
            get
            {
                // The ?? assignment runs only while the field is null, just as in the eClaims
                // getter.
                return _removedEClaimsWsibServeCodeToProviderTypeRelations ?? (_removedEClaimsWsibServeCodeToProviderTypeRelations = new List<EClaimsWSIBServeCodeToProviderTypeRelation>());
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [Sort("IsTaxCode")]
        public bool IsTaxCodeNotified
        {
            get => IsTaxCode.GetValueOrDefault();
            set
            {
                // Null counts as false, so setting false on a null IsTaxCode returns here, leaving
                // it null and raising nothing.
                if (IsTaxCode.GetValueOrDefault() == value)
                    return;
                IsTaxCode = value;

                // When the flag turns on, TaxCode becomes DefaultTaxCode and POCCode is cleared.
                // When it turns off, TaxCode becomes null.
                if (value)
                {
                    TaxCodeNotified = ServiceCode.DefaultTaxCode;
                    // If POCCode was true, its setter runs with false and does not call back here,
                    // so the chain stops after one step.
                    POCCodeNotified = false;
                }
                else
                {
                    TaxCodeNotified = null;
                }
                RaisePropertyChanged();
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [Sort("POCCode")]
        public bool POCCodeNotified
        {
            get => POCCode;
            set
            {
                // This equal-value return, together with the one in IsTaxCodeNotified, stops the
                // two setters from calling each other without end.
                if (POCCode == value)
                    return;
                POCCode = value;

                if (value)
                {
                    // Example: with IsTaxCode true and TaxCode set, turning POC on makes IsTaxCode
                    // false and TaxCode null before this property's own change is raised.
                    IsTaxCodeNotified = false;
                }
                RaisePropertyChanged();
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        [Sort("TaxCode")]
        public string TaxCodeNotified
        {
            get => TaxCode;
            set
            {
                // Writing TaxCode here leaves IsTaxCode untouched, so a code can exist while the
                // flag is off.
                if (TaxCode == value)
                    return;

                TaxCode = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Both relation sets start empty, so the views above can copy them on a new instance.
        /// </summary>
        public ServiceCode()
        {
            this.EClaimsServeCodeToProviderTypeRelations = new HashSet<EClaimsServeCodeToProviderTypeRelation>();
            this.EClaimsWSIBServeCodeToProviderTypeRelations = new HashSet<EClaimsWSIBServeCodeToProviderTypeRelation>();
        }

        public double ServiceCodeID { get; set; }
        public string ServiceCode1 { get; set; }
        public Nullable<short> Status { get; set; }
        public string Description { get; set; }
        public Nullable<short> DiagnosticCode { get; set; }
        public Nullable<short> HealthCareProviderNumber { get; set; }
        public Nullable<short> FacilityNumber { get; set; }
        public Nullable<short> InPatientAdmissionDate { get; set; }
        public double GroupID { get; set; }
        public string Attribute { get; set; }
        public double ServiceCodeFee { get; set; }
        public double asServiceCodeFee { get; set; }
        public double spServiceCodeFee { get; set; }
        public double anServiceCodeFee { get; set; }
        public double nonServiceCodeFee { get; set; }
        public string eClaimsServiceCodeDisplayName { get; set; }
        public string eClaimsServiceCodeDisplayNameFr { get; set; }
        public bool POCCode { get; set; }
        public Nullable<bool> IsTaxCode { get; set; }
        public string TaxCode { get; set; }

        public virtual ICollection<EClaimsServeCodeToProviderTypeRelation> EClaimsServeCodeToProviderTypeRelations { get; set; }
        public virtual ICollection<EClaimsWSIBServeCodeToProviderTypeRelation> EClaimsWSIBServeCodeToProviderTypeRelations { get; set; }
        public virtual Tax Tax { get; set; }
        public virtual ServiceCodesGroup ServiceCodesGroup { get; set; }
    }
}
