/*
 * Holds one insurer's policy for the claim screens. Every property setter goes through Set, which
 * stores the value and raises PropertyChanged with the property's own name, so bound screens
 * follow each edit. Clone gives a shallow copy with no subscribers, which the screens can edit or
 * keep aside to undo an edit.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Veldenia.Models;

namespace eClaim.Models
{
    /// <summary>
    /// The policy of one insurer (first or second) as the claim screens edit it; the screens copy
    /// it to and from the EHC invoice or predetermination fields, and clone it to undo an edit.
    /// </summary>
    public class InsurancePolicyInfo : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Backing fields are written only through Set, so no change goes unannounced.
        /// </summary>
        private string _tpid, _tpName, _pGroupNo, _idCertNo, _patientId, _claimantFirstName, _claimantLastName, _claimantInitial, _title;
        private DateTime? _claimantDob;
        private byte? _phIsSame;
        private EClaimsConstant _selectedRelationshipToPolicyHolder, _selectedPersonalRelationshipType;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get => _title; set => Set(ref _title, value); }
        public string TPID { get => _tpid; set => Set(ref _tpid, value); }
        public string TPName { get => _tpName; set => Set(ref _tpName, value); }
        public string PGroupNo { get => _pGroupNo; set => Set(ref _pGroupNo, value); }
        public string IDCertNo { get => _idCertNo; set => Set(ref _idCertNo, value); }
        public string PatientId { get => _patientId; set => Set(ref _patientId, value); }
        public byte? phIsSame { get => _phIsSame; set => Set(ref _phIsSame, value); }
        public string ClaimantFirstName { get => _claimantFirstName; set => Set(ref _claimantFirstName, value); }
        public string ClaimantLastName { get => _claimantLastName; set => Set(ref _claimantLastName, value); }
        public string ClaimantInitial { get => _claimantInitial; set => Set(ref _claimantInitial, value); }
        public DateTime? ClaimantDOB { get => _claimantDob; set => Set(ref _claimantDob, value); }
        public EClaimsConstant SelectedRelationshipToPolicyHolder { get => _selectedRelationshipToPolicyHolder; set => Set(ref _selectedRelationshipToPolicyHolder, value); }
        public EClaimsConstant SelectedPersonalRelationshipType { get => _selectedPersonalRelationshipType; set => Set(ref _selectedPersonalRelationshipType, value); }

        /// <summary>
        /// Strings, dates and the nullable byte are values or immutable, but the two
        /// EClaimsConstant selections stay shared references between the clone and the original.
        /// </summary>
        public object Clone()
        {
            var clone = (InsurancePolicyInfo)MemberwiseClone();
            // MemberwiseClone also copies the event's delegate, so this is cleared to keep edits
            // on the copy from notifying the original's subscribers.
            clone.PropertyChanged = null;
            return clone;
        }

        /// <summary>
        /// Raises the event even when the new value equals the old one.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
