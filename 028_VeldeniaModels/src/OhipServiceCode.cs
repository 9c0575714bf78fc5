/*
 * Extends the OHIP service code entity with unmapped properties used for editing and listing.
 * NotifyGroup presents the group and subgroup navigations as one IOhipServiceCodeGroup slot and
 * keeps each reference in step with its id. The two preset wrappers do the same for the location
 * and tracking presets. GroupName and SubgroupName are read through that slot. IsSelected,
 * ItemType, IsVisible and Filter back selection and prefix filtering. Setters raise a change only
 * when the value differs, except the null case of NotifyGroup; Filter raises on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public partial class OhipServiceCode: AbstractLayer.AbstractEntity, IServiceCodeItem
    {
        /// <summary>
        /// Backing field for Is_TrackingCodePreset_Required; it has no column and starts false.
        /// </summary>
        [NotMapped]
        private bool is_TrackingCodePreset_Required;

        [NotMapped]
        public IOhipServiceCodeGroup NotifyGroup
        {
            // A subgroup takes precedence over a group. The cast to the interface lets ?? combine
            // the two reference types, and with neither set the result is null.
            get { return (IOhipServiceCodeGroup)OhipServiceCodeSubgroup ?? OhipServiceCodeGroup; }

            // Leaves at most one of the two navigations set, with its id copied beside it.
            // Assigning a group clears the subgroup, and assigning a subgroup clears the group.
            set
            {
                // Null clears both sides and raises NotifyGroup even if nothing was set before.
                if (value == null)
                {
                    OhipServiceCodeGroup = null;
                    GroupId = null;
                    OhipServiceCodeSubgroup = null;
                    SubgroupId = null;
                }
                else if (value is OhipServiceCodeGroup)
                {
                    if (OhipServiceCodeGroup == value)
                        return;
                    OhipServiceCodeGroup = (OhipServiceCodeGroup)value;
                    GroupId = OhipServiceCodeGroup?.GroupId;
                    OhipServiceCodeSubgroup = null;
                    SubgroupId = null;
                }
                else
                {
                    // Any value that is not an OhipServiceCodeGroup is cast to
                    // OhipServiceCodeSubgroup here.
                    if (OhipServiceCodeSubgroup == value)
                        return;
                    OhipServiceCodeSubgroup = (OhipServiceCodeSubgroup)value;
                    SubgroupId = OhipServiceCodeSubgroup?.SubgroupId;
                    OhipServiceCodeGroup = null;
                    GroupId = null;
                }
                // A single notification covers both navigations; GroupName and SubgroupName get
                // none of their own.
                RaisePropertyChanged("NotifyGroup");
            }
        }
        /// <summary>
        /// Gives a new code empty collections rather than null.
        /// </summary>
        public OhipServiceCode()
        {
            this.OhipEdtMailboxServiceCodeRelations = new HashSet<OhipEdtMailboxServiceCodeRelation>();
            this.OhipTrackingCodePresetsItems = new HashSet<OhipTrackingCodePresetsItem>();
        }

        public int Id { get; set; }
        public bool Enabled { get; set; }
        public Nullable<int> GroupId { get; set; }
        public Nullable<int> SubgroupId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Explanation { get; set; }
        public System.DateTime EffectiveDate { get; set; }
        public Nullable<System.DateTime> TerminationDate { get; set; }
        public Nullable<decimal> CodeFee { get; set; }
        public Nullable<bool> Is_ReferringProviderNumber_Required { get; set; }
        public Nullable<bool> Is_InPatientAdmDate_Required { get; set; }
        public Nullable<bool> Is_MasterNumber_Required { get; set; }
        public Nullable<bool> Is_DiagnosticCode_Required { get; set; }
        public Nullable<bool> ServiceNumbersCanBeOne { get; set; }
        public Nullable<bool> CanBeSubmittedWithWCB { get; set; }
        public Nullable<bool> Is_ServiceLocationIndicator_Required { get; set; }
        public Nullable<bool> IsReferringLaboratoryLicenseNumberMustBeEmpty { get; set; }
        public Nullable<bool> IsManualReviewRequired { get; set; }
        public Nullable<int> ServiceCodeLocationPresetId { get; set; }
        public Nullable<int> OhipTrackingCodePresetId { get; set; }

        public virtual ICollection<OhipEdtMailboxServiceCodeRelation> OhipEdtMailboxServiceCodeRelations { get; set; }
        public virtual OhipTrackingCodePreset OhipTrackingCodePreset { get; set; }
        public virtual OhipServiceCodeLocationPreset OhipServiceCodeLocationPreset { get; set; }
        public virtual ICollection<OhipTrackingCodePresetsItem> OhipTrackingCodePresetsItems { get; set; }
        public virtual OhipServiceCodeGroup OhipServiceCodeGroup { get; set; }
        public virtual OhipServiceCodeSubgroup OhipServiceCodeSubgroup { get; set; }

        #region member

        [NotMapped]
        public string GroupName
        {
            get
            {
                // Taken from whichever of subgroup or group NotifyGroup returns, so it is null
                // when neither is set.
                return NotifyGroup?.GroupName;
            }
        }
        [NotMapped]
        public string SubgroupName
        {
            get
            {
                return NotifyGroup?.SubgroupName;
            }
        }

        [NotMapped]
        public bool Is_TrackingCodePreset_Required
        {
            get
            {
                return is_TrackingCodePreset_Required;
            }
            set
            {
                if (is_TrackingCodePreset_Required == value)
                    return;

                is_TrackingCodePreset_Required = value;
                RaisePropertyChanged("Is_TrackingCodePreset_Required");
            }
        }
        [NotMapped]
        public OhipServiceCodeLocationPreset NotifyServiceCodeLocationPreset
        {
            get
            {
                return OhipServiceCodeLocationPreset;
            }
            set
            {
                if (OhipServiceCodeLocationPreset == value)
                    return;
                OhipServiceCodeLocationPreset = value;
                // The id follows the reference so the foreign key matches it; a null preset gives
                // a null id.
                ServiceCodeLocationPresetId = OhipServiceCodeLocationPreset?.Id;
                RaisePropertyChanged("NotifyServiceCodeLocationPreset");
            }
        }
        [NotMapped]
        public OhipTrackingCodePreset NotifyOhipTrackingCodePreset
        {
            get
            {
                return OhipTrackingCodePreset;
            }
            set
            {
                if (OhipTrackingCodePreset == value)
                    return;
                OhipTrackingCodePreset = value;
                // Same id sync as the location preset: clearing the preset clears
                // OhipTrackingCodePresetId.
                OhipTrackingCodePresetId = OhipTrackingCodePreset?.Id;
                RaisePropertyChanged("NotifyOhipTrackingCodePreset");
            }
        }
        #endregion

        #region  can check & filter
        private bool isSelected;

        [NotMapped]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        [NotMapped]
        public string ItemType => "OhipServiceCode";

        /// <summary>
        /// Starts true so every code is shown before any filter runs.
        /// </summary>
        [NotMapped]
        public bool IsVisible { get; private set; } = true;
      
        /// <summary>
        /// Keeps the code visible when Code starts with filterString, ignoring case under the en-CA
        /// culture. For example, filter "a1" keeps code "A100" and hides "B100". A null or empty
        /// filter shows every code.
        /// </summary>
        public void Filter(string filterString)
        {
            if (string.IsNullOrEmpty(filterString))
                IsVisible = true;
            else
                IsVisible = Code.StartsWith(filterString, true, new System.Globalization.CultureInfo("en-CA"));

            // Raised after every call, even when visibility did not change.
            RaisePropertyChanged("IsVisible");
        }
        #endregion
    }
}
