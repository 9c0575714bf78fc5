/*
 * Holds one case row for search and batch lists, with flags and totals that explain why the case
 * cannot be billed. The data properties are plain and are filled once; only IsSelected raises
 * PropertyChanged, so a bound check box and the code that collects the selected rows stay in step.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Client.Base.Models
{
    /// <summary>
    /// A client's case as listed by the patient searches and the batch screens, with what keeps it
    /// from being billed.
    /// </summary>
    public class ClientCaseForSearch : INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public double? client_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string gender { get; set; }
        public DateTime? DOB { get; set; }
        public string CaseID { get; set; }
        public string CaseType { get; set; }
        public int? CaseStatus { get; set; }
        public DateTime? DOL { get; set; }
        public bool IsInsuranceRegistered { get; set; }
        public bool IsDateOfBirthMissing { get; set; }
        public string InsuranceCompanyName { get; set; }
        public int UnbilledChargesCount { get; set; }
        public double UnbilledChargesTotal { get; set; }
        public string Errors { get; set; }
        public string Warnings { get; set; }

        /// <summary>
        /// "Last, First".
        /// </summary>
        public string PatientName => string.IsNullOrEmpty(first_name) ? last_name : $"{last_name}, {first_name}";

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The equality check means setting the same value again raises no event, so
                // listeners only see real toggles.
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name, so the call from the IsSelected setter
        /// reports "IsSelected".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
